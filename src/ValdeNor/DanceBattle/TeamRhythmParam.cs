/*
 * Holds two team-wide integer rates, one added to the killer-trick trigger value and one to the
 * evaluation width.
 */
namespace ValdeNor.DanceBattle
{
    public class TeamRhythmParam
    {
        /// <summary>
        /// キラートリック発動の加算割合
        /// </summary>
        public int AddtionalKillerTrickValueRate { get;  set; }

        /// <summary>
        /// 評価幅の加算割合
        /// </summary>
        public int AddtionalEvaluateWidthRate { get; set; }

        /// <summary>
        /// Both rates start at zero.
        /// </summary>
        public TeamRhythmParam()
        {
            this.AddtionalKillerTrickValueRate = 0;
            this.AddtionalEvaluateWidthRate = 0;
        }
    }
}
