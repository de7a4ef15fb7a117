/*
 * Targets a scenario character can look at: the camera, a character, nothing, or a fixed
 * direction.
 */
using UnityEngine;

namespace ValdeNor.Scenario {
    /// <summary>
    /// 注視するもの
    /// </summary>
    public enum LookAtTarget {
        Camera = 0,
        ソラ = 1,
        零士 = 2,
        まひる = 3,
        ノエル = 4,
        晶 = 5,
        蛍 = 6,
        創真 = 7,
        聖人 = 8,
        望 = 9,
        光国 = 10,
        ゆかり = 11,
        おぼろ = 12,
        シキ = 13,
        アゲハ = 14,
        九十九 = 15,
        ギンコ = 16,
        蓮太郎 = 17,
        賢人 = 18,
        /// <summary>
        /// Character values run 1–18 and 97–99, None is 100 and the directions fill 101–109, so
        /// each group has its own numeric range.
        /// </summary>
        アカシ=   97,
        アオシ=   98,
        キタロウ= 99,
        None=100,
        Up = 101,
        Down = 102,
        Left = 103,
        Right = 104,
        UpLeft = 105,
        UpRight = 106,
        DownLeft = 107,
        DownRight = 108,
        Front = 109,
    }
}
