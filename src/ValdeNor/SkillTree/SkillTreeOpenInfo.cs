namespace ValdeNor.SkillTree
{
    /// <summary>
    /// サーバーからの開放情報
    /// </summary>
    public struct SkillTreeOpenInfo {
        /// <summary>
        /// スキルツリー開放フラグ(所有スターダスト更新時のみ)
        /// True：開放あり、False：開放なし
        /// 開放あり時のサーバー→クライアント間のループ処理に渡す
        /// </summary>
        public bool isStardust;

        /// <summary>
        /// 開放スキルポイント数、残りスキルポイント数
        /// </summary>
        public int starValue;
    }
}
