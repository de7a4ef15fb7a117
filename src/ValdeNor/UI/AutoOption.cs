namespace ValdeNor.UI {
    /// <summary>
    /// オートの設定項目
    /// </summary>
    public enum AutoOption {
        /// <summary> UIを表示する </summary>
        ShowUI = 0,

        /// <summary> キラトリを使用する </summary>
        UseKillerTrick = 1,

        /// <summary> 相手の差し込みを表示する </summary>
        ShowRival = 2,
    }
}
