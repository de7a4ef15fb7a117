/*
 * Saves the team last chosen on the dancer top; IDs start at 1, which is also the default.
 */
using UnityEngine;
using VELBEVEX;

namespace ValdeNor.SaveData
{
    /// <summary>
    /// チーム選択のセーブデータ
    /// </summary>
    public class TeamSaveData : JsonSaveData<TeamSaveData>
    {
        /// <summary>ダンサートップで最後に選んだチームID(1から)</summary>
        [SerializeField]
        private int selectDanserTopTeamID = 1;

        public int SelectDanserTopTeamID { get { return selectDanserTopTeamID; } set { selectDanserTopTeamID = value; } }
    }
}
