/*
 * Keeps the chosen music difficulty, which defaults to Normal, and the auto-mode settings as
 * serialized fields of a JsonSaveData subclass. Both can be read and written through plain
 * properties with no validation.
 */
using UnityEngine;
using VELBEVEX;
using DG;
using DG.Tweening;
using ValdeNor.DanceBattle;

namespace ValdeNor.SaveData
{
    /// <summary>
    /// ダンス再生時のセーブデータ
    /// </summary>
    public class PlayDanceSaveData:JsonSaveData<PlayDanceSaveData>
    {
        /// <summary>
        /// 選択してる楽曲難易度
        /// </summary>
        [SerializeField]
        MusicDifficulty difficulty = MusicDifficulty.Normal;
        /// <summary>
        /// 選択しているオートモード時の設定
        /// </summary>
        [SerializeField]
        UI.AutoModeConfig autoModeConfig;

        /// <summary>
        /// 選択してる楽曲難易度を取得・設定
        /// </summary>
        public MusicDifficulty Difficulty
        {
            get { return difficulty; }
            set { difficulty = value; }
        }
        /// <summary>
        /// 選択しているオートモード時の設定を取得・設定
        /// </summary>
        public UI.AutoModeConfig AutoModeConfig
        {
            get { return autoModeConfig; }
            set { autoModeConfig = value; }
        }
    }
}
