namespace Game.TapTrigger
{
    /// <summary>
    /// タップの状態
    /// </summary>
    public enum TapState
    {
        /// <summary>押されていない</summary>
        Idle,
        /// <summary>押された瞬間</summary>
        Begin,
        /// <summary>押し続けている</summary>
        Hold,
        /// <summary>離された</summary>
        End
    }
}
