namespace ValdeNor.SkillTree
{
    /// <summary>
    /// ショートカットボタン表示用構造体
    /// サーバーからもらったショートカットと、クライアント側で
    /// 保持している色彩数を照合して、ショートカットボタンを表示するために使う
    /// </summary>
    public struct ShortcutPanelInfo {
        /// <summary>
        /// ショートカット行PanelID
        /// </summary>
        public int PanelID;

        /// <summary>
        /// ショートカット開放フラグ
        /// True：開放あり、False：開放なし
        /// </summary>
        public bool IsOpen;
    }
}
