namespace ValdeNor.UI {
    /// <summary>
    /// おすすめ情報構造体
    /// </summary>
    public struct RecommendData {

        /// <summary>フォーカスを当てるダンサーの差し替えタイプ</summary>
        public int dancerChangeType;

        /// <summary>おすすめタイプ</summary>
        public int recommendType;
    }
}
