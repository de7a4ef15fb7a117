/*
 * Holds the slow-motion speed and copies every assignment into Unity's Time.timeScale, so setting
 * 0.5 halves the game's scaled time.
 */
using UnityEngine;

namespace ValdeNor.SlowSystem
{
    /// <summary>
    /// スロー演出の時間の速さ
    /// </summary>
    public static class Slow
    {
        private static float timeScale = 1f;

        /// <summary>
        /// 時間の速さ(1で通常)。ゲーム全体の時間に反映され、UnslowTargetの付いたものだけ通常の速さで動く
        /// </summary>
        public static float TimeScale
        {
            get { return timeScale; }
            set
            {
                timeScale = value;
                Time.timeScale = value;
            }
        }
    }
}
