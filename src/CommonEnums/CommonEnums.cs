using System;
using System.Linq;
using ValdeNor.LocalizeText;
using ValdeNor.Team;

namespace CommonEnums
{
	/// <summary>
	/// キャラクターとチームのIDから名前やメンバーを引く共通処理
	/// </summary>
	public static class CommonEnums
	{
		/// <summary>全キャラクターID (ID順)</summary>
		public static CharacterID[] CharacterIDs
		{
			get { return (CharacterID[])Enum.GetValues(typeof(CharacterID)); }
		}

		/// <summary>全公式チームID (ID順)</summary>
		public static TeamID[] TeamIDs
		{
			get { return (TeamID[])Enum.GetValues(typeof(TeamID)); }
		}

		/// <summary>
		/// キャラクターの名前. CharacterFirstName holds the names in CharacterID order from Sora.
		/// </summary>
		public static string GetCharacterName(CharacterID characterID)
		{
			return LocalizeTextManager.GetText((int)TextType.CharacterFirstName.Sora + (int)characterID - 1);
		}

		/// <summary>
		/// キャラクターのフルネーム. CharacterFullName holds the names in CharacterID order.
		/// </summary>
		public static string GetCharacterFullName(CharacterID characterID)
		{
			return LocalizeTextManager.GetText((int)TextType.CharacterFullName.AsahiSora + (int)characterID - 1);
		}

		/// <summary>チーム名. TeamName holds the names in TeamID order.</summary>
		public static string GetTeamName(TeamID teamID)
		{
			return LocalizeTextManager.GetText((int)TextType.TeamName.MerryPanic + (int)teamID - 1);
		}

		/// <summary>チームのメンバーのキャラクターID. A team takes three IDs in a row.</summary>
		public static CharacterID[] GetTeamCharacterIDs(TeamID teamID)
		{
			int first = ((int)teamID - 1) * TeamManager.MemberNum + 1;
			return Enumerable.Range(first, TeamManager.MemberNum).Select(id => (CharacterID)id).ToArray();
		}
	}
}
