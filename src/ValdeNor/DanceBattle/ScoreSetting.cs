/*
 * ScriptableObject asset that holds the tables used to scale note scores: a rate per music level,
 * a rate per judgement type and combo bonus tiers. Init must store the song's note count before
 * GetComboBonusRate is used, because tier thresholds are fractions of that count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ValdeNor.DanceBattle
{
    public class ScoreSetting : ScriptableObject
    {
        [SerializeField]
        private List<MusicLevelKeyValue> musicLevelList = new List<MusicLevelKeyValue>();
        public List<MusicLevelKeyValue> MusicLevelList
        {
            get { return musicLevelList; }
        }

        [SerializeField]
        private List<EvaluateNoteScoreKeyValue> evaluateScoreList = new List<EvaluateNoteScoreKeyValue>();
        [SerializeField]
        private List<ComboBonusRateKeyValue> comboBonusRateList = new List<ComboBonusRateKeyValue>();

        /// <summary>
        /// Stays 0 until Init is called; with 0, every tier threshold is 0, so the first tier
        /// matches any non-negative combo.
        /// </summary>
        private int noteSum;

        [System.Serializable]
        public class MusicLevelKeyValue
        {
            [SerializeField]
            private int musicLevel;
            [SerializeField]
            private float musicLevelRate;

            public MusicLevelKeyValue(int level, float rate)
            {
                musicLevel = level;
                musicLevelRate = rate;
            }
            
            public int MusicLevel
            {
                get { return musicLevel; }
            }

            public float MusicLevelRate
            {
                get { return musicLevelRate; }
            }
        }

        [System.Serializable]
        public class EvaluateNoteScoreKeyValue
        {
            [SerializeField]
            private Note.EvaluateType evaluateType;
            [SerializeField]
            private float noteScoreRate;

            public Note.EvaluateType EvaluateType
            {
                get { return evaluateType; }
            }

            public float NoteScoreRate
            {
                get { return noteScoreRate; }
            }
        }

        /// <summary>
        /// One combo tier: ComboRate is a fraction of noteSum, and BonusRate is returned once the
        /// combo reaches that fraction.
        /// </summary>
        [System.Serializable]
        public class ComboBonusRateKeyValue
        {
            [SerializeField]
            private float comboRate;
            [SerializeField]
            private float bonusRate;

            public float ComboRate
            {
                get { return comboRate; }
            }

            public float BonusRate
            {
                get { return bonusRate; }
            }
        }

        public void Init(int noteSum)
        {
            this.noteSum = noteSum;
        }

        /// <summary>
        /// Level 0 is treated as 10. First throws InvalidOperationException when no entry has the
        /// level.
        /// </summary>
        public float GetMusicLevelRate(int musicLevel)
        {
            if (musicLevel == 0)
                musicLevel = 10;

            return musicLevelList.First(pair => pair.MusicLevel == musicLevel).MusicLevelRate;
        }

        /// <summary>
        /// Tiers are checked in list order and the first one satisfied wins. Example: noteSum 200
        /// with tiers 0.5→1.2 then 0.25→1.1 and a combo of 60: 60 is below 100 but reaches 50,
        /// giving 1.1. With no tier reached, the result is 1.
        /// </summary>
        public float GetComboBonusRate(int comboCount)
        {
            float result = 1f;

            for (int i = 0; i < comboBonusRateList.Count; i++)
            {
                if (comboCount >= comboBonusRateList[i].ComboRate * noteSum)
                {
                    result = comboBonusRateList[i].BonusRate;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Scans the whole list, so the last matching entry wins; a type with no entry scores at
        /// rate 1.
        /// </summary>
        public float GetEvaluateNoteRate(Note.EvaluateType evaluateType)
        {
            float result = 1f;

            for (int i = 0; i < evaluateScoreList.Count; i++)
            {
                if (evaluateType == evaluateScoreList[i].EvaluateType)
                {
                    result = evaluateScoreList[i].NoteScoreRate;
                }
            }

            return result;
        }
    }
}
