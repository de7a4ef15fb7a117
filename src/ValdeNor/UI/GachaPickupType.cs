namespace ValdeNor.UI
{
    /// <summary>
    /// ガチャ対象ダンサー表示タイプ
    /// </summary>
    public enum GachaPickupType
    {
        /// <summary> 通常ガチャ </summary>
        Default = 1,        // デフォルト
        
        /// <summary> ピックアップ </summary>
        Pickup = 2,         // ピックアップ
        
        /// <summary> サブピックアップ </summary>
        SubPickup = 3       // サブピックアップ
    }
}
