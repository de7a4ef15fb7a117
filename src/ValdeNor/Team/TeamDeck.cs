/*
 * Holds one team built from server TeamData, keeping its dancers as DancerData wrappers in
 * position order so that a list index equals the position minus one. Later server results (member
 * swaps, recommendations, costume changes, loaded illustrations) are applied to this same object.
 */
using System.Collections.Generic;
using System.Linq;
using ValdeNor.Card;

namespace ValdeNor.Team
{
	/// <summary>チーム(デッキ)の情報</summary>
	public class TeamDeck
	{
		public TeamDeck(VELBEVEX.Network.Common.TeamData data)
		{
			TeamDeckID = data.TeamId;
			TeamName = data.TeamName;
			ChangeTeamData(data.DancerList);
		}

		#region Property

		/// <summary>チームID (1から)</summary>
		public int TeamDeckID { get; private set; }
		public string TeamName { get; private set; }
		/// <summary>ダンサー. Index 0 is position 1, the leader.</summary>
		public List<DancerData> DancerDataList { get; private set; }
		/// <summary>リーダー(センター)</summary>
		public DancerData Leader { get { return DancerDataList[0]; } }
		/// <summary>編成画面で選んだ枠 (0から)</summary>
		public int SelectDancerIndex { get; set; }
		/// <summary>
		/// Throws if SelectDancerIndex lies outside the list; nothing here clamps it.
		/// </summary>
		public DancerData SelectDancer { get { return DancerDataList[SelectDancerIndex]; } }

		#endregion Property

		/// <summary>メンバー入れ替え後のダンサーで置き換える (位置順)</summary>
		public void ChangeTeamData(VELBEVEX.Network.Common.TeamData.DancerData[] dancerList)
		{
			// Builds fresh DancerData objects, so costume or illustration data set on the previous
			// ones is dropped.
			DancerDataList = dancerList.Select(dancer => new DancerData(dancer)).ToList();
		}

		/// <summary>おすすめ編成のダンサーで置き換える (位置順)</summary>
		public void RecommendTeamData(VELBEVEX.Network.Common.TeamData.DancerData[] dancerList)
		{
			ChangeTeamData(dancerList);
		}

		public void SetTeamName(string teamName)
		{
			TeamName = teamName;
		}

		/// <summary>衣装変更の結果を反映 (Position is 1-based)</summary>
		public void ChangeCostume(VELBEVEX.Network.TeamCostume.ResponseBody.BasicData data)
		{
			// For example, position 3 updates DancerDataList[2].
			DancerDataList[data.Position - 1].SetCostumeID(data.CostumeId);
		}

		/// <summary>チームのカードのイラストを保持</summary>
		public void SetCardIllustData(int cardID, CardResourceData data)
		{
			// First throws if no dancer holds cardID; with duplicates only the earliest in
			// position order is updated.
			DancerDataList.First(dancer => dancer.CardID == cardID).GetCardData().SetIllustData(data);
		}
	}
}
