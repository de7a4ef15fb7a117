/*
 * Builds the skill tree view for one card. It clones a node per server entry, splits the row into
 * level bands sized by the card's rarity, links each node to its predecessor, widens the scroll
 * content and scrolls to the last opened panel. Band and content sizes are worked out while the
 * nodes are made, so SetLine and SetTargetMoveContent must run after that loop, in that order.
 */
using DG.Tweening;
using ValdeNor;
using ValdeNor.Card;
using ValdeNor.Item;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.SkillTree
{
    public partial class SkillTreeStage : MonoBehaviour
    {
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private GameObject skillTreePanel;
        [SerializeField]
        private RectTransform contentRect;
        /// <summary>
        /// Background strips for up to five level bands, indexed by band number, which maxLimitNum
        /// caps at 4.
        /// </summary>
        [SerializeField]
        private RectTransform[] limitBGArray = new RectTransform[5];
        private SkillTreeNode[] skillTreeNodes;
        private const int rarityLevelLimit = 10;
        private const int limitUpLevel = 5;
        private const int maxLimitNum = 4;
        [SerializeField]
        private float duration = 0.3f;
        /// <summary>
        /// startPosX and sizeX turn a panel's PosX column into a band boundary in pixels, and
        /// endLength pads the content past the rightmost node.
        /// </summary>
        private float startPosX = 244;
        private float sizeX = 120;
        private float endLength = 200;

        private Sequence sequence;

        /// <summary>
        /// ツリー配列
        /// </summary>
        public SkillTreeNode[] SkillTreeNodes => skillTreeNodes;

        /// <summary>
        /// ツリーノードセット.
        /// </summary>
        /// <param name="datas">解放状態のデータ</param>
        public void SetSkillTreeNodes(int cardID, VELBEVEX.Network.CardSkillTreeInfo.ResponseBody.BasicData.SkillTreeData[] datas)
        {
            // The scene held the five level bands; where none were set they are made under the content.
            for (int i = 0; i < limitBGArray.Length; i++) if (limitBGArray[i] == null) limitBGArray[i] = (RectTransform)new GameObject("limitBG" + i, typeof(RectTransform)).transform;
            CardData card = CardManager.Instance.GetCardData(cardID);
            // The first band ends at rarity × 10 and each later one 5 levels on, so rarity 3 gives
            // boundaries at levels 30, 35, 40, 45 and 50.
            int limitLevel = card.Rarity * rarityLevelLimit;
            int limitNum = 0;
            float contentMaxPosX = 0;
            float limitPosX = 0;

            int lastNodeID = 0;
            skillTreeNodes = new SkillTreeNode[datas.Length];
            for (int i = 0; i < datas.Length; i++)
            {
                var skillTreeObj = Instantiate(this.skillTreePanel, this.transform);
                skillTreeObj.SetActive(true);
                this.skillTreeNodes[i] = skillTreeObj.GetComponent<SkillTreeNode>();
                var skillTreeData = new SkillTreeData(datas[i]);
#pragma warning disable 0618
                this.skillTreeNodes[i].SetSkillTreeData(skillTreeData, SkillTreeManager.Instance.GetTreeIcon((SkillTreeItemType)datas[i].SkillTreePanel.RewardType));
#pragma warning restore 0618

                if (contentMaxPosX < skillTreeNodes[i].GetAnchoredPositionX()) { contentMaxPosX = skillTreeNodes[i].GetAnchoredPositionX(); }

                // A node at or above the current threshold closes the current band at its column;
                // once limitNum is 4 it stops rising, so each later qualifying node resizes band 4
                // again.
                if (limitLevel + (limitNum * limitUpLevel) <= skillTreeNodes[i].SkillTreeData.OpenLevel)
                {
                    // For example, PosX 5 gives 244 + 600 − 120 = 724, one column left of the
                    // node; the band spans from the previous boundary to there.
                    float posX = startPosX + (sizeX * this.skillTreeNodes[i].SkillTreeData.PanelData.PosX) - sizeX;
                    this.limitBGArray[limitNum].anchoredPosition = new Vector2(limitPosX, 0);
                    this.limitBGArray[limitNum].sizeDelta = new Vector2(posX - limitPosX, 0);
                    if (limitNum < maxLimitNum) { limitNum++; }
                    limitPosX = posX;
                }
                else if (i == datas.Length - 1)
                {
                    // If the last node does not start a new band, the current band is stretched from
                    // the last boundary to the rightmost node plus 200.
                    this.limitBGArray[limitNum].anchoredPosition = new Vector2(limitPosX, 0);
                    this.limitBGArray[limitNum].sizeDelta = new Vector2(contentMaxPosX - limitPosX + endLength, 0);
                }
                // Each node records its band after any increment, so a node that sets a boundary
                // belongs to the new band.
                skillTreeNodes[i].LimitNum = limitNum;
                // lastNodeID ends as the PanelID of the last Open node in array order, or 0 if
                // none is open.
                if (skillTreeNodes[i].SkillTreeData.OpenType == OpenType.Open)
                {
                    lastNodeID = skillTreeNodes[i].SkillTreeData.PanelID;
                }
            }

            SetLine();
            // The content width must be set before scrolling, because SetTargetMoveContent reads
            // it.
            contentRect.sizeDelta = new Vector2(contentMaxPosX + endLength, contentRect.sizeDelta.y);
            SetTargetMoveContent(lastNodeID);
        }

        /// <summary>
        /// ライン設定.
        /// </summary>
        private void SetLine()
        {
            for (int i = 0; i < skillTreeNodes.Length; i++)
            {
                // A PrevPanelID above 0 draws a line back to the first node with that PanelID; if
                // none matches, no line is drawn.
                if (skillTreeNodes[i].SkillTreeData.PanelData.PrevPanelID > 0)
                {
                    for (int j = 0; j < skillTreeNodes.Length; j++)
                    {
                        if (skillTreeNodes[i].SkillTreeData.PanelData.PrevPanelID == skillTreeNodes[j].SkillTreeData.PanelID)
                        {
                            skillTreeNodes[i].SetLine(skillTreeNodes[j].SkillTreeData.PanelData.PosX, skillTreeNodes[j].SkillTreeData.PanelData.PosY);
                            break;
                        }
                    }
                }
                else
                {
                    skillTreeNodes[i].SetFirstLine();
                }
            }
        }
        
        /// <summary>
        /// 指定パネルまでスクロール. The panel is brought to the middle of the view, clamped to
        /// the content's ends; an unknown panel ID leaves the view where it is.
        /// </summary>
        /// <param name="panelID">パネルID</param>
        public void SetTargetMoveContent(int panelID)
        {
            var node = System.Array.Find(skillTreeNodes, n => n.SkillTreeData.PanelID == panelID);
            if (node == null) return;

            // The scroll range is the content width minus the viewport width: a view of 800 and
            // content of 2000 leave 1200, and a node at x 1000 gives (1000 − 400) / 1200 = 0.5.
            float viewWidth = ((RectTransform)scrollRect.transform).rect.width;
            float scrollWidth = contentRect.sizeDelta.x - viewWidth;
            if (scrollWidth <= 0) return;

            float target = Mathf.Clamp01((node.GetAnchoredPositionX() - viewWidth * 0.5f) / scrollWidth);
            // Any running scroll tween is killed so that two tweens don't fight over the position.
            if (sequence != null) sequence.Kill();
            sequence = DOTween.Sequence()
                .Append(DOTween.To(() => scrollRect.horizontalNormalizedPosition, x => scrollRect.horizontalNormalizedPosition = x, target, duration))
                .OnComplete(OnComplete);
        }

        public void UpDateOpenType(int index, OpenType type)
        {
            // index follows the order of the data array given to SetSkillTreeNodes.
            skillTreeNodes[index].UpdateOpenType(type);
        }

        private void OnDestroy()
        {
            if (skillTreeNodes != null)
            {
                for (int i = 0; i < skillTreeNodes.Length; i++)
                {
                    Destroy(skillTreeNodes[i].gameObject);
                    skillTreeNodes[i] = null;
                }

                skillTreeNodes = null;
            }

            sequence = null;
        }

        #region callback
        private void OnComplete()
        {
            // Cleared so that a later scroll does not Kill a sequence that has already finished.
            sequence = null;
        }
        #endregion
    }
}
