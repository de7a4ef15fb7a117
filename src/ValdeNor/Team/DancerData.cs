using ValdeNor.Card;
using ValdeNor.Character;

namespace ValdeNor.Team
{
	/// <summary>チームの1枠のダンサー情報</summary>
	public class DancerData
	{
		/// <summary>
		/// The team keeps its own copy of the card, so the team's illustration flag and art stay
		/// apart from the card list's.
		/// </summary>
		private CardData cardData = new CardData();

		public DancerData(VELBEVEX.Network.Common.TeamData.DancerData data)
		{
			CardID = data.CardId;
			CostumeID = data.CostumeId;
			KillerTrickID = data.KillerTrickId;
			cardData.SetCardData(CardManager.Instance.GetCardData(CardID), false);
			cardData.SetIllustChanged(data.IsIllustChanged);
		}

		#region Property

		public int CardID { get; private set; }
		public int CostumeID { get; private set; }
		public int KillerTrickID { get; private set; }

		#endregion Property

		/// <summary>
		/// カードデータを取得. The stats are taken again from CardManager, so training shows here
		/// at once; the team's illustration flag and art are kept.
		/// </summary>
		public CardData GetCardData()
		{
			cardData.SetCardData(CardManager.Instance.GetCardData(CardID), false);
			return cardData;
		}

		/// <summary>キャラクターIDを取得</summary>
		public CommonEnums.CharacterID GetCharacterID()
		{
			return (CommonEnums.CharacterID)cardData.CharacterID;
		}

		/// <summary>キャラクターデータを取得</summary>
		public CharacterData GetCharacterData()
		{
			return CharacterManager.Instance.GetCharacterData(GetCharacterID());
		}

		/// <summary>セット中のキラートリックを取得</summary>
		public KillerTrick GetKillerTrick()
		{
			return CharacterManager.Instance.GetKillerTrick(GetCharacterID(), KillerTrickID);
		}

		/// <summary>キラートリック変更</summary>
		public void SetKillerTrickID(int killerTrickID)
		{
			KillerTrickID = killerTrickID;
		}

		/// <summary>衣装変更</summary>
		public void SetCostumeID(int costumeID)
		{
			CostumeID = costumeID;
		}

		/// <summary>チームでのイラスト変更</summary>
		public void SetIllustChanged(bool isChanged)
		{
			cardData.SetIllustChanged(isChanged);
		}
	}
}
