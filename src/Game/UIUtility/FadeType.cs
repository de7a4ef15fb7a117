namespace Game.UIUtility
{
    /// <summary>
    /// フェードの種類
    /// </summary>
    public enum FadeType
    {
        /// <summary>フェードイン</summary>
        FadeIn,
        /// <summary>フェードアウト</summary>
        FadeOut,
    }
}
