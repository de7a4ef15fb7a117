using UnityEngine;

using VELBEVEX.Network.Common;
using static VELBEVEX.Network.DancePlay.ResponseBody.BasicData;

namespace ValdeNor.Menu
{
    [System.Serializable]
    public class RivalTeamData
    {
        [SerializeField]
        private VELBEVEX.Network.Common.RivalTeamData.DancerData[] dancerData = null;

        [SerializeField]
        private RivalTeamInfoData.RivalKillerTrickData killerTrickData = null;

        [SerializeField]
        private int[] evaluateProbabilities = null;

        [SerializeField]
        private bool useKillerTrick = true;

        /// <summary>
        /// The rival's fields are copied straight from the network data. The dancer array is copied,
        /// since the finalizer clears it; the other arrays are shared.
        /// </summary>
        public RivalTeamData(RivalTeamInfoData rivalTeam)
        {
            this.dancerData = (VELBEVEX.Network.Common.RivalTeamData.DancerData[])rivalTeam.DancerList?.Clone();
            this.killerTrickData = rivalTeam.RivalKillerTrick;
            this.evaluateProbabilities = rivalTeam.EvaluateProbabilities;
            this.useKillerTrick = rivalTeam.IsUse;
        }

        /// <summary>
        /// The finalizer clears each dancer entry in this object's own copy of the array.
        /// </summary>
        ~RivalTeamData()
        {
            if(this.dancerData != null
                && this.dancerData.Length > 0)
            {
                for (int i = 0; i < dancerData.Length; i++)
                {
                    this.dancerData[i] = null;    
                }
            }

            this.dancerData = null;
            this.killerTrickData = null;
            this.evaluateProbabilities = null;
        }

        /// <summary>
        /// ダンサー情報
        /// </summary>
        public VELBEVEX.Network.Common.RivalTeamData.DancerData[] DancerData
        {
            get
            {
                return this.dancerData;
            }
        }

        /// <summary>
        /// キラートリック情報
        /// </summary>
        public RivalTeamInfoData.RivalKillerTrickData KillerTrickData
        {
            get
            {
                return this.killerTrickData;
            }
        }

        /// <summary>
        /// ダンス評価帯別確率計算用値
        /// </summary>
        public int[] EvaluateProbabilities
        {
            get
            {
                return this.evaluateProbabilities;
            }
        }

        /// <summary>
        /// 彗星使用判定
        /// </summary>
        public bool IsUseKillerTrick
        {
            get
            {
                return this.useKillerTrick;
            }
        }
    }
}
