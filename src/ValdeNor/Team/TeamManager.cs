using System.Collections.Generic;
using System.Linq;

namespace ValdeNor.Team
{
	/// <summary>
	/// ユーザーのチーム(デッキ)を管理するクラス. Team IDs start at 1 on the server and here.
	/// </summary>
	public class TeamManager : SingletonMonoBehaviour<TeamManager>
	{
		/// <summary>1チームのメンバー数</summary>
		public const int MemberNum = 3;

		private List<TeamDeck> teamDeckList = new List<TeamDeck>();

		#region Property

		/// <summary>チーム数 (IDは1からこの数まで)</summary>
		public int TeamLimitNum { get { return teamDeckList.Count; } }
		/// <summary>選択中のチームID</summary>
		public int CurrentTeamID { get; set; }
		public TeamDeck CurrentTeam { get { return GetTeam(CurrentTeamID); } }
		/// <summary>お気に入り(ホームに出す)チームID</summary>
		public int FavoriteTeamID { get; set; }

		#endregion Property

		/// <summary>
		/// 初期登録処理. Replaces every team with the server's; the favourite team becomes the
		/// current one.
		/// </summary>
		public void InitSet(VELBEVEX.Network.Common.TeamData[] teamDataList, int favoriteTeamID)
		{
			teamDeckList = teamDataList.Select(data => new TeamDeck(data)).ToList();
			FavoriteTeamID = favoriteTeamID;
			CurrentTeamID = favoriteTeamID;
		}

		/// <summary>IDのチームを取得 (ないときはnull)</summary>
		public TeamDeck GetTeam(int teamID)
		{
			return teamDeckList.FirstOrDefault(team => team.TeamDeckID == teamID);
		}

		public TeamDeck GetFavoriteTeam()
		{
			return GetTeam(FavoriteTeamID);
		}

		public void SetFavoriteTeamID(int teamID)
		{
			FavoriteTeamID = teamID;
		}
	}
}
