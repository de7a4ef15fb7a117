/*
 * Carries a finished battle's outcome: win flag, both scores, combo count and evaluation counts.
 * Only ComboCount can change after construction. EvaluateData keeps the reference passed in, so
 * later changes to that object show through here.
 */
using UnityEngine;

namespace ValdeNor.DanceBattle.Score
{
    public class ScoreData
    {
        private int score;
        public int Score => score;
        private int rivalScore;
        public int RivalScore => rivalScore;
        private int comboCount;
        public int ComboCount { get { return comboCount; } set { comboCount = value; } }
        private EvaluateData evaluateData;
        public EvaluateData EvaluateData => evaluateData;
        private bool isWinner;
        public bool IsWinner => isWinner;

        public ScoreData(bool isWinner, int score, int rivalScore, int comboCount, EvaluateData evaluateData)
        {
            this.isWinner = isWinner;
            this.comboCount = comboCount;
            this.score = score;
            this.rivalScore = rivalScore;
            this.evaluateData = evaluateData;
        }

        ~ScoreData()
        {
            evaluateData = null;
        }
    }
}
