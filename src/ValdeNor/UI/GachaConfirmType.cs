namespace ValdeNor.UI
{
    /// <summary>
    /// ガチャ確認ダイアログの表示タイプ
    /// </summary>
    public enum GachaConfirmType
    {
        /// <summary> ガチャ確認ダイアログ </summary>
        PlayGacha,
        /// <summary> スター購入確認ダイアログ </summary>
        PurchaseStar
    }
}
