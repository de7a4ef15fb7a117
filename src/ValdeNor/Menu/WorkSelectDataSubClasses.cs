/*
 * Serializable wrappers that carry song-select data. Two hold an array passed in by reference, one
 * holds demo live data and derives its order indexes on first read, and one copies auto-play
 * settings out of a response object. Finalizers on three of them null their references when the
 * garbage collector collects them.
 */
using ValdeNor.UI;
using ValdeNor.Manager;
using static VELBEVEX.Network.DancePlay.ResponseBody.BasicData;
using UnityEngine;

namespace ValdeNor.Menu
{
    /// <summary>
    /// Holds the caller's array itself, not a copy, so changes made through SelectDancerDataArray
    /// also show in the original.
    /// </summary>
    [System.Serializable]
    public class UserCardList
    {
        /// <summary> ユーザーカードリスト </summary>
        [SerializeField]
        private SelectDancerData[] selectDancerDataArray;

        /// <summary> コンストラクタ </summary>
        public UserCardList(SelectDancerData[] selectDancerDataArray)
        {
            this.selectDancerDataArray = selectDancerDataArray;
        }

        /// <summary> ユーザーカードリストのプロパティ </summary>
        public SelectDancerData[] SelectDancerDataArray
        {
            get { return selectDancerDataArray; }
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~UserCardList()
        {
            // Nulling each slot writes into that shared array, so any other holder of the same
            // array sees null entries after this object is finalized.
            if (selectDancerDataArray != null)
            {
                for (var i = 0; i < selectDancerDataArray.Length; ++i)
                {
                    selectDancerDataArray[i] = null;
                }
            }

            selectDancerDataArray = null;
        }
    }

    [System.Serializable]
    public class MusicAttributeList
    {
        /// <summary> 楽曲属性リスト </summary>
        [SerializeField]
        private MusicAttributeData[] musicAttributeDataArray;

        /// <summary> コンストラクタ </summary>
        public MusicAttributeList(MusicAttributeData[] selectDancerDataArray)
        {
            // The parameter and the property keep the dancer name, but they carry
            // MusicAttributeData.
            this.musicAttributeDataArray = selectDancerDataArray;
        }

        /// <summary> 楽曲属性リストのプロパティ </summary>
        public MusicAttributeData[] SelectDancerDataArray
        {
            get { return musicAttributeDataArray; }
        }


        /// <summary>
        /// デストラクタ
        /// </summary>
        ~MusicAttributeList()
        {
            // Same clearing as UserCardList, applied to the attribute array the constructor
            // received.
            if (musicAttributeDataArray != null)
            {
                for (var i = 0; i < musicAttributeDataArray.Length; ++i)
                {
                    musicAttributeDataArray[i] = null;
                }
            }

            musicAttributeDataArray = null;
        }
    }

    [System.Serializable]
    public class DemoLevel
    {
        /// <summary> デモライブデータのデータ </summary>
        [SerializeField]
        private DemoLevelData demoLevelData;

        /// <summary> デモlive楽曲順のインデックス  </summary>
        private int[] demoOrderIndexes;

        /// <summary> コンストラクタ </summary>
        public DemoLevel(DemoLevelData demoLevelData)
        {
            this.demoLevelData = demoLevelData;
        }

        /// <summary> デモライブデータのプロパティ </summary>
        public DemoLevelData DemoLevelData
        {
            get { return demoLevelData; }
        }

        /// <summary> デモlive楽曲順のインデックスのプロパティ </summary>
        public int[] DemoOrderIndexes
        {
            get
            {
                // demoOrderIndexes has no SerializeField, so it is built lazily on the first read
                // after construction or deserialization and then reused; demoLevelData must be
                // non-null by then.
                if (demoOrderIndexes == null)
                {
                    demoOrderIndexes = demoLevelData.DemoCharacterList.ToIntArray(0);
                }

                return demoOrderIndexes;
            }
        }


        /// <summary>
        /// デストラクタ
        /// </summary>
        ~DemoLevel()
        {
            // Only drops references; the DemoLevelData object itself is not altered.
            demoLevelData = null;
            demoOrderIndexes = null;
        }
    }

    /// <summary>
    /// All four values are set once in the constructor and exposed read-only.
    /// </summary>
    [System.Serializable]
    public class AutoPlayInfo
    {
        /// <summary> 評価確率 </summary>
        [SerializeField]
        private int[] evaluateProbabilities;

        /// <summary> 必殺技ジェネレーターID </summary>
        [SerializeField]
        private int generatorID;

        /// <summary> 本命ペアID </summary>
        [SerializeField]
        private int mainPartnerID;

        /// <summary> 必殺技登場タイミング </summary>
        [SerializeField]
        private int generateTiming;

        /// <summary> 評価確率のプロパティ </summary>
        public int[] EvaluateProbabilities { get { return evaluateProbabilities; } }

        /// <summary> 必殺技ジェネレーターのプロパティ </summary>
        public int GeneratorId { get { return generatorID; } }

        /// <summary> 本命ペアのプロパティ </summary>
        public int MainPartnerId { get { return mainPartnerID; } }

        /// <summary> 必殺技登場タイミングのプロパティ </summary>
        public int GenerateTiming { get { return generateTiming; } }

        /// <summary>
        /// EvaluateProbabilities keeps the response's array reference, while the three trick values
        /// are copied as ints; UseKillerTrick must be non-null.
        /// </summary>
        public AutoPlayInfo(AutoPlayInfoData autoPlayInfoData)
        {
            this.evaluateProbabilities = autoPlayInfoData.EvaluateProbabilities;
            this.generatorID = autoPlayInfoData.UseKillerTrick.GeneratorId;
            this.mainPartnerID = autoPlayInfoData.UseKillerTrick.MainPartnerId;
            this.generateTiming = autoPlayInfoData.UseKillerTrick.GenerateTiming;
        }
    }
}
