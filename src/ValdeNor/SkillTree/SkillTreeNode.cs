/*
 * One node of the skill tree screen. It places itself on a grid from its panel data and shows
 * lock, opened and selection state. It draws a LineRenderer connector toward another grid cell and
 * plays open effects. SetSkillTreeData must come first, because it sets the data and RectTransform
 * that the other members read. PlayOpenEffectAsObservable spawns an animated effect and signals
 * once through a fresh Subject when the animation has played through.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.SkillTree
{
    public class SkillTreeNode : MonoBehaviour
    {
        [SerializeField] private Button     nodeButton                  = null;
        [SerializeField] private Image      treeIcon                    = null;
        [SerializeField] private Text       openCondition               = null;
        [SerializeField] private Image      lockIcon                    = null;
        [SerializeField] private Image      opendMark                   = null;
        [SerializeField] private Image      selectFrame                 = null;
        [SerializeField] private LineRenderer line                      = null;
        [SerializeField] private Material[] lineMaterials               = null;
        [SerializeField] private GameObject openEffectPrefab            = null;
        [SerializeField] private GameObject speciaPanelEffectPrefab     = null;

        /// <summary>
        /// Values double as indices into lineMaterials, so that array's order must follow this
        /// enum.
        /// </summary>
        private enum LineType : int
        {
            NotOpen = 0,
            Select,
            Opened,
            LevelDeficit,
        }

        public SkillTreeData SkillTreeData { get { return skillTreeData; } }
        public int LimitNum { get; set; }

        private SkillTreeData skillTreeData = null;
        private RectTransform rect = null;
        private GameObject specialPanelEffectObj = null;
        
        /// <summary>
        /// Starts at NotOpen, so a first SetLineType that also resolves to NotOpen leaves the
        /// prefab's own line material in place.
        /// </summary>
        private LineType lineType = LineType.NotOpen;
        
        private readonly int normalOpenHash = Animator.StringToHash("SkillTree_Open_Normal");
        private readonly int specialOpenHash = Animator.StringToHash("SkillTreeOpen_Special");

        /// <summary>
        /// Replaced by each PlayOpenEffectAsObservable call, so only the latest caller is
        /// signalled.
        /// </summary>
        private Subject<Unit> effectResult = new Subject<Unit>();

        //基準の表示箇所
        private float startPosX = 244f;
        /// <summary>
        /// Grid cell (0,0) sits at anchored position (244,-80).
        /// </summary>
        private float startPosY = -80f;

        //単位ベクトルの設定
        private float sizeX = 120f;
        /// <summary>
        /// Negative, so a larger PosY places the node lower on screen.
        /// </summary>
        private float sizeY = -120f;

        //ラインの中間地点
        private float shiftSizeY = 30f;
        /// <summary>
        /// These two fields give the bend of a connector between different rows: a vertical offset
        /// from the target row and a small horizontal jog.
        /// </summary>
        private float slopeLine = 10f;

        public void SetSkillTreeData(SkillTreeData data, Sprite treeIcon)
        {
            skillTreeData = data;
            openCondition.text = string.Format("Lv.{0}", data.OpenLevel);
            lockIcon.gameObject.SetActive(data.OpenType == OpenType.LevelDeficit);
            this.treeIcon.color = data.OpenType == OpenType.LevelDeficit ? Color.gray : Color.white;
            opendMark.gameObject.SetActive(data.OpenType == OpenType.Open);
            this.treeIcon.sprite = treeIcon;

            rect = GetComponent<RectTransform>();
            // For example, PosX 2 and PosY 1 give (2*120+244, 1*-120-80) = (484,-200).
            rect.anchoredPosition = new Vector2(data.PanelData.PosX * sizeX + startPosX,
                                                data.PanelData.PosY * sizeY + startPosY);

            SetLineType();
            // Runs after skillTreeData is assigned, since both calls read it.
            PlaySpeciaPanelEffect();
        }

        /// <summary>パネルのクリック</summary>
        public System.IObservable<Unit> OnClick()
        {
            return nodeButton.OnClickAsObservable();
        }

        public float GetAnchoredPositionX()
        {
            return rect.anchoredPosition.x;
        }

        /// <summary>
        /// Swaps only the data and sprite. The position, lock icon, opened mark and line are not
        /// refreshed here.
        /// </summary>
        public void SetOpenSkillTreeData(SkillTreeData data, Sprite treeIcon)
        {
            skillTreeData = data;
            this.treeIcon.sprite = treeIcon;
        }

        public void UpdateOpenType(OpenType type)
        {
            skillTreeData.OpenType = type;
            opendMark.gameObject.SetActive(skillTreeData.OpenType == OpenType.Open);

            SetLineType();

            if (skillTreeData.OpenType == OpenType.Open && specialPanelEffectObj != null){
                specialPanelEffectObj.SetActive(false);
            }
        }

        public void SetFirstLine()
        {
            line.enabled = true;
            // Fixes the second line point 200 units to the left of the node.
            line.SetPosition(1, new Vector3(-200f, 0f, 0f));
        }

        public void SetLine(int x, int y)
        {
            line.enabled = true;
            
            // Targets on the same row get a straight segment. For example, node PosX 2 and x 1
            // give point 1 = (-120,0).
            if(y == skillTreeData.PanelData.PosY)
            {
                line.SetPosition(1, new Vector3((x - skillTreeData.PanelData.PosX) * sizeX,
                                                 (y - skillTreeData.PanelData.PosY) * sizeY, 0f));
            }
            else
            {
                // Targets on another row get three points, with a bend. For example, node (2,1)
                // and target (1,0): y-PosY = -1, so point 1 = (10, 120-30) = (10,90) and point 2 =
                // (-120,90).
                line.positionCount = 3;
                if (y - skillTreeData.PanelData.PosY > 0)
                {
                    // A target on a larger row mirrors both offsets by flipping the sign of these
                    // fields.
                    shiftSizeY *= -1f;
                    slopeLine *= -1f;
                }
                line.SetPosition(1, new Vector3(slopeLine,
                                                 (y - skillTreeData.PanelData.PosY) * sizeY - shiftSizeY, 0f));
                line.SetPosition(2, new Vector3((x - skillTreeData.PanelData.PosX) * sizeX,
                                                 (y - skillTreeData.PanelData.PosY) * sizeY - shiftSizeY, 0f));
            }

        }

        public void SetLineType(bool isSelect = false, bool isBulkDetails = false)
        {
            selectFrame.gameObject.SetActive(isSelect);

            var prevType = this.lineType;
            switch (skillTreeData.OpenType)
            {
                case OpenType.Open:          this.lineType = LineType.Opened;       break;
                case OpenType.LevelDeficit:  this.lineType = LineType.LevelDeficit; break;
                // The Select style is used only for a node that is neither open nor level-locked,
                // is selected, and is not in bulk-details mode.
                default:                     this.lineType = isSelect && !isBulkDetails ? LineType.Select : LineType.NotOpen; break;
            }

            // The material is assigned only on a change of line type.
            if (prevType != this.lineType){
                // The prefab held a material a line type; blank where none were set.
                if (lineMaterials.Length == 0) lineMaterials = new Material[System.Enum.GetValues(typeof(LineType)).Length];
                line.material = lineMaterials[(int)this.lineType];
            }
        }

        public System.IObservable<Unit> PlayOpenEffectAsObservable()
        {
            effectResult = new Subject<Unit>();
            StartCoroutine(PlayOpenEffect());

            return effectResult.AsObservable();
        }

        private IEnumerator PlayOpenEffect()
        {
            // エフェクトを出す
            var obj = Instantiate(openEffectPrefab, transform);
            var anim = obj.GetComponent<Animator>();  
            
            // Picks the special or normal state in the instantiated effect's Animator, using the
            // same reward-type test as the persistent special-panel effect.
            var animStateHash = IsOpenSpecialEffect() ? specialOpenHash : normalOpenHash;
            anim.Play(animStateHash);

            yield return WaitOpenEffect(anim);
        }

        private IEnumerator WaitOpenEffect(Animator anim)
        {
            // Waits until layer 0's current state has played through once (normalizedTime reaches
            // 1).
            yield return new WaitWhile( () => anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f);

            // Emits a single value and completes, then destroys the effect object.
            effectResult.OnNext(Unit.Default);
            effectResult.OnCompleted();

            Destroy(anim.gameObject);
        }

        private void PlaySpeciaPanelEffect()
        {
            // The persistent effect is only created for special reward types on panels that are
            // not already open. UpdateOpenType hides it once the panel opens.
            if (!IsOpenSpecialEffect() || skillTreeData.OpenType == OpenType.Open) return;

            specialPanelEffectObj = Instantiate(speciaPanelEffectPrefab, transform);
        }

        public bool IsOpenSpecialEffect()
        {
            // Active, Stylish and Elegant rewards use the normal effect; every other reward type
            // counts as special.
            switch (skillTreeData.PanelData.RewardType)
            {
                case RewardType.Active:
                case RewardType.Stylish:
                case RewardType.Elegant:
                    return false;

                default:
                    return true;
            }
        }

        private void OnDestroy()
        {
            skillTreeData = null;
            effectResult = null;
        }
    }
}
