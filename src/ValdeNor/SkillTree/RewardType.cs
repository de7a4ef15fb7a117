namespace ValdeNor.SkillTree {
    /// <summary>
    /// スキルツリー: 報酬タイプ
    /// </summary>
    public enum RewardType {
        /// <summary> アクティブ報酬 </summary>
        Active = 1,

        /// <summary> スタイリッシュ報酬 </summary>
        Stylish = 2,

        /// <summary> エレガント報酬 </summary>
        Elegant = 3,

        /// <summary> 立ち絵差分報酬 </summary>
        IllustChange = 4,

        /// <summary> ボイス報酬 </summary>
        Voice = 5,

        /// <summary> キラートリック報酬 </summary>
        KillerTrick = 6,

        /// <summary> キャラストーリー報酬 </summary>
        CharaStory = 7,

        /// <summary> コスチューム報酬 </summary>
        Costume = 8,

        /// <summary> 称号報酬 </summary>
        Title = 9,

        /// <summary> ロゴ・アイコン報酬 </summary>
        Icon = 10,
    }
}
