namespace ValdeNor.SkillTree {
    /// <summary>
    /// スキルツリー: 報酬開放タイプ
    /// </summary>
    public enum OpenType {
        /// <summary> 解放可能 </summary>
        Openable = 1,
        /// <summary> 解放済み </summary>
        Open = 2,
        /// <summary> 未解放 </summary>
        NotOpened = 3,//未解放
        /// <summary> レベル不足 </summary>
        LevelDeficit = 4,//レベル不足
    }
}
