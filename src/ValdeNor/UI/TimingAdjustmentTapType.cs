namespace ValdeNor.UI {
    /// <summary>
    /// タイミング調整：タップ判定エリアID
    /// </summary>
    public enum TimingAdjustmentTapType {
        /// <summary>キャンセル</summary>
        Cancel,
        /// <summary>戻る</summary>
        Back,
        /// <summary>リプレイ</summary>
        Play,
    }
}
