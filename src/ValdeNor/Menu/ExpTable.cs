namespace ValdeNor.Menu
{
    /// <summary>
    /// ランク経験値データ
    /// </summary>
    public class ExpTable
    {
        /// <summary>
        /// One row of the rank experience table, holding a rank and the experience needed for it.
        /// </summary>
        public ExpTable(int rank, int needExp)
        {
            Rank = rank;
            NeedExp = needExp;
        }

        /// <summary>
        /// 獲得ランク
        /// </summary>
        public int Rank { get; set; }

        /// <summary>
        /// ランクアップに必要な経験値
        /// </summary>
        public int NeedExp { get; set; }
    }
}
