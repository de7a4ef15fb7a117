/*
 * Holds a running float score together with its per-evaluation counts; ResultScore floors it, so
 * 12.9 reports as 12 and -0.5 as -1.
 */
using UnityEngine;

namespace ValdeNor.DanceBattle.Score
{
    public class GameScore
    {
        private float score;
        public float Score { get { return score; } set { score = value; } }
        public int ResultScore => Mathf.FloorToInt(Score);
        private EvaluateData evaluateData = new EvaluateData();
        public EvaluateData EvaluateData => evaluateData;

        public GameScore()
        {

        }

        ~GameScore()
        {
            evaluateData = null;
        }
    }
}
