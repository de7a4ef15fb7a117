/*
 * Fills a play's result screen from ResultData and BridgeResultData, then runs its steps as
 * separate animations: score, player EXP, rewards, EXP for each card and soul link. Each step
 * reports that it has ended through a flag or a query, which the caller polls. SkipReward and
 * SkipCardEXPAnim set those flags at once. SetResultData must come before OnRewardAnim, because it
 * creates the hidden reward items that the animation reveals. Card work goes to the
 * ResultCardSetting panel chosen by num, and soul link work goes to SoulLinkTriangle.
 */
using CRI.Adx2;
using ValdeNor.DanceBattle;
using Note = ValdeNor.DanceBattle.Note;
using ValdeNor.Item;
using ValdeNor.SoulLink;
using ValdeNor.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    public class ResultSetting : MonoBehaviour
    {
        [SerializeField]
        private Text musicNameText;
        [SerializeField]
        private Text difficultyText;

        [SerializeField]
        private GameObject[] winLoseObj;

        [SerializeField]
        private Text[] evaluates;
        [SerializeField]
        private Text score;
        [SerializeField]
        private Text combo;
        [SerializeField]
        private Image[] rankImages;

        [SerializeField]
        private GameObject fullCombo;

        [SerializeField]
        private Image progress = null;

        [SerializeField]
        private Text rank = null;
        [SerializeField]
        private Text afterRankText = null;
        [SerializeField]
        private Text getExpText;
        [SerializeField]
        private Text expMaxText;
        [SerializeField]
        private Text leftExpText;

        [SerializeField]
        private ItemContent itemContent;
        [SerializeField]
        private Transform itemContentParent;

        [SerializeField]
        private GameObject limitBoostObj;
        [SerializeField]
        private Text limitBoostRateText;

        [SerializeField]
        private ResultCardSetting[] resultCardSetting = null;

        [SerializeField]
        private SoulLinkTriangle soulLinkTriangle;

        [SerializeField]
        private GameObject soulLinkKillerTrickObj;
        [SerializeField]
        private Text killerTrickText;

        /// <summary>
        /// Delay in seconds before OnRewardAnim reveals each reward item.
        /// </summary>
        [SerializeField]
        private float rewardAnimTime = 0.5f;

        /// <summary>
        /// Clones of itemContent made by SetResultData. OnRewardAnim or SkipReward reveals them,
        /// and OnDestroy destroys them.
        /// </summary>
        private List<ItemContent> itemContentList = new List<ItemContent>();

        /// <summary>
        /// Flags the caller polls to know when each step has ended. They have public setters, and
        /// setting IsPlayerEXPAnimEnd to true ends that step's per-frame loop on the next frame.
        /// </summary>
        private bool isScoreAnimEnd = false;
        public bool IsScoreAnimEnd
        {
            get { return isScoreAnimEnd; }
            set { isScoreAnimEnd = value; }
        }

        private bool isPlayerEXPAnimEnd = false;
        public bool IsPlayerEXPAnimEnd
        {
            get { return isPlayerEXPAnimEnd; }
            set { isPlayerEXPAnimEnd = value; }
        }

        private bool isRewardAnimEnd = false;
        public bool IsRewardAnimEnd
        {
            get { return isRewardAnimEnd; }
            set { isRewardAnimEnd = value; }
        }


        /// <summary> The scene held the win and lose banners, a text a judgement and a card panel a dancer: where none were set they are made here. </summary>
        private void Awake()
        {
            if (winLoseObj.Length == 0) winLoseObj = new[] { Instantiate(fullCombo, transform), Instantiate(fullCombo, transform) };
            if (evaluates.Length == 0) evaluates = System.Enum.GetValues(typeof(Note.EvaluateType)).Cast<object>().Select(_ => Instantiate(score, transform)).ToArray();
            if (resultCardSetting.Length == 0) resultCardSetting = Enumerable.Range(0, Team.TeamManager.MemberNum).Select(_ => Instantiate(fullCombo, transform).GetComponent<ResultCardSetting>()).ToArray();
        }

        public void SetResultData(ResultData resultData, BridgeResultData bridgeData)
        {
            musicNameText.text = resultData.MusicName;
            difficultyText.text = resultData.MusicDifficulty.ToString().ToUpper();

            // Index 0 is shown on a win and index 1 on a loss.
            winLoseObj[0].SetActive(bridgeData.IsWin);
            winLoseObj[1].SetActive(!bridgeData.IsWin);

            // GetHashCode of an int-backed enum is its numeric value, so a judgement type with
            // value n writes into evaluates[n - 1]. The enum's values must start at 1, and every
            // type must be a key in EvaluateDict.
            Note.EvaluateType[] evaluateTypes = System.Enum.GetValues(typeof(Note.EvaluateType)).Cast<Note.EvaluateType>().ToArray();
            foreach (var type in evaluateTypes)
            {
                evaluates[type.GetHashCode() - 1].text = resultData.ScoreData.EvaluateData.EvaluateDict[type].ToString();
            }
            score.text = resultData.ScoreData.Score.ToString();
            combo.text = resultData.ScoreData.ComboCount.ToString();

            // Rank images are 1-based: image i shows when ScoreRank is i + 1. A rank of 0, or one
            // above the image count, hides them all.
            for (int i = 0; i < rankImages.Length; i++)
            {
                rankImages[i].gameObject.SetActive((i + 1) == bridgeData.ScoreRank);
            }

            fullCombo.SetActive(bridgeData.IsFullCombo);

            // Float division gives the share of EXP before the play, so 30 of 120 fills a quarter
            // of the bar. The EXP texts stay hidden until OnPlayerEXPAnim shows them.
            progress.fillAmount = (float)bridgeData.BeforeExp / (float)bridgeData.BeforeMaxExp;
            rank.text = bridgeData.BeforeRank.ToString();
            getExpText.gameObject.SetActive(false);
            expMaxText.gameObject.SetActive(false);
            afterRankText.gameObject.SetActive(false);
            leftExpText.gameObject.SetActive(false);

            getExpText.text = bridgeData.GetExp.ToString();

            // Clones copy the template's inactive state, so every reward item starts hidden until
            // OnRewardAnim reveals it. A null reward array counts as no rewards.
            itemContent.gameObject.SetActive(false);
            foreach (var item in bridgeData.GetItemArray ?? new RewardData[0])
            {
                var content = Instantiate(itemContent, itemContentParent);
                content.SetItemContent(item.ItemID, item.ItemType, item.AddCount, item.ItemName, new Vector2(64, 64));
                itemContentList.Add(content);
            }

            // Only the first killer trick name is shown.
            if (resultData.UseKillerTrickNames != null && resultData.UseKillerTrickNames.Length > 0)
            {
                soulLinkKillerTrickObj.SetActive(true);
                killerTrickText.text = resultData.UseKillerTrickNames[0];
            }
            else
            {
                soulLinkKillerTrickObj.SetActive(false);
            }

            // A rate of 0 hides the boost. Any other rate shows as ×rate, so a rate of 2 shows ×2.
            limitBoostObj.SetActive(bridgeData.LimitBoostRate != 0);
            limitBoostRateText.gameObject.SetActive(bridgeData.LimitBoostRate != 0);
            limitBoostRateText.text = string.Format("×{0}", bridgeData.LimitBoostRate);
        }

        public IEnumerator OnScoreAnim()
        {
            // Waits one frame, then marks the score step as ended.
            yield return null;
            isScoreAnimEnd = true;
        }

        /// <summary>
        /// Animates the player EXP bar from beforeEXP at beforeRank to afterExp at afterRank. Entry
        /// i of levelTable is read as the EXP span of rank beforeRank + i, and its last entry as
        /// the span of the rank reached.
        /// </summary>
        public void OnPlayerEXPAnim(int beforeRank, int afterRank, int beforeEXP, int afterExp, List<KeyValuePair<int, int>> levelTable)
        {
            int rankUpCnt = 0;
            float current = beforeEXP;

            // If the first span is 0, the max-EXP text is shown with a full bar and the step ends
            // at once, without running the per-frame loop.
            if (levelTable[0].Value == 0)
            {
                getExpText.gameObject.SetActive(false);
                expMaxText.gameObject.SetActive(true);
                progress.fillAmount = 1;
                isPlayerEXPAnimEnd = true;
                return;
            }

            // Runs every frame until isPlayerEXPAnimEnd is true. TakeWhile checks the flag only on
            // the next frame, so the completion handler runs one frame after the flag is set,
            // whether this loop set it or outside code did.
            this.UpdateAsObservable().TakeWhile(_ => isPlayerEXPAnimEnd == false).Subscribe(_ =>
            {
                if ((beforeRank + rankUpCnt) >= afterRank && current >= afterExp)
                {
                    isPlayerEXPAnimEnd = true;
                }
                else
                {
                    // Adding the span times the frame time fills the bar for any rank in about one
                    // second, whatever its size. For example, with beforeRank 3, afterRank 4,
                    // beforeEXP 50 and a span of 100, the bar fills from half to full in 0.5 s,
                    // then ranks up and fills toward afterExp within the next span.
                    current += Time.unscaledDeltaTime * levelTable[rankUpCnt].Value;
                    progress.fillAmount = current / levelTable[rankUpCnt].Value;

                    // Ranks up only while the rank is below afterRank. The counter then moves to
                    // the next span, and the bar restarts from empty with the new rank shown.
                    if (current > levelTable[rankUpCnt].Value && ((beforeRank + rankUpCnt) < afterRank))
                    {
                        rankUpCnt++;
                        progress.fillAmount = current = 0;
                        afterRankText.gameObject.SetActive(true);
                        afterRankText.text = (beforeRank + rankUpCnt).ToString();
                        SoundManager.PlaySe("SE_SYS_TELOP_PIRON");
                    }
                }

            },()=> 
            {
                // Sets the final state whatever point the loop reached, so a skip jumps straight
                // to it. It shows the new rank if the rank rose, then either the max-EXP text when
                // the last span is 0, or the remaining EXP (the span minus afterExp) with the bar
                // at afterExp over the span.
                if(beforeRank < afterRank)
                {
                    afterRankText.gameObject.SetActive(true);
                    afterRankText.text = afterRank.ToString();
                }

                if (levelTable.Last().Value == 0)
                {
                    getExpText.gameObject.SetActive(false);
                    expMaxText.gameObject.SetActive(true);
                    progress.fillAmount = 1;
                }
                else
                {
                    getExpText.gameObject.SetActive(true);
                    leftExpText.gameObject.SetActive(true);
                    leftExpText.text = ((float)levelTable.Last().Value - afterExp).ToString();
                    progress.fillAmount = (float)afterExp / levelTable.Last().Value;
                }
            }).AddTo(this);
        }

        public IEnumerator OnRewardAnim()
        {
            // Reveals one item every rewardAnimTime, playing a sound each time. With no items, the
            // flag is set at once.
            for (int i = 0; i < itemContentList.Count; i++)
            {
                yield return new WaitForSeconds(rewardAnimTime);
                itemContentList[i].gameObject.SetActive(true);
                SoundManager.PlaySe("SE_SYS_TELOP_PE");
            }
            isRewardAnimEnd = true;
        }

        public void SkipReward()
        {
            for (int i = 0; i < itemContentList.Count; i++)
            {
                itemContentList[i].gameObject.SetActive(true);
            }
            isRewardAnimEnd = true;
        }

        public void SetCardData(int num, Card.CardData cardData)
        {
            resultCardSetting[num].SetCardData(cardData);
        }

        public void OnCardEXPAnim(
            int num,
            int beforeRank,
            int afterRank,
            int beforeEXP,
            int afterExp,
            List<CardTableData> levelTable)
        {
            resultCardSetting[num].OnCardEXPAnim(
                beforeRank,
                afterRank,
                beforeEXP,
                afterExp,
                levelTable
            );
        }

        /// <summary>
        /// True only when every card panel has finished. With no panels, it returns true.
        /// </summary>
        public bool IsCardEXPAnimEnd()
        {
            for (int i = 0; i < resultCardSetting.Length; i++)
            {
                if (!resultCardSetting[i].IsCardEXPAnimEnd)
                {
                    return false;
                }
            }
            return true;
        }

        public void SkipCardEXPAnim()
        {
            for (int i = 0; i < resultCardSetting.Length; i++)
            {
                resultCardSetting[i].IsCardEXPAnimEnd = true;
            }
        }

        public void SetSoulLink(ResultSoulLinkList[] dataList)
        {
            soulLinkTriangle.SetSoulLink(dataList);
        }

        public void OnSoulLinkAnim(ResultSoulLinkList[] dataList)
        {
            soulLinkTriangle.OnSoulLinkAnim(dataList);
        }

        public bool IsSoulLinkEXPAnimEnd()
        {
            return soulLinkTriangle.IsSoulLinkEXPAnimEnd();
        }

        public void SkipSoulLinkEXPAnim()
        {
            soulLinkTriangle.SkipSoulLinkEXPAnim();
        }

        private void OnDestroy()
        {
            // Destroys the reward clones that SetResultData created.
            if (itemContentList.Count > 0)
            {
                for (int i = 0; i < itemContentList.Count; i++)
                {
                    Destroy(itemContentList[i].gameObject);
                }
            }
            itemContentList.Clear();
            itemContentList = null;
        }
    }
}
