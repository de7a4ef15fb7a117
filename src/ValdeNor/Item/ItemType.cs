namespace ValdeNor.Item
{
	/// <summary>
	/// Blocks start at 10, 21 and 30; FreeStar 98 and Star 99 sit apart.
	/// </summary>
	public enum ItemType
	{
		None,
		Item,
		Ticket,
		Material,
		InGame,
		Point,
		StarDust,
		SoulLink,
		Card = 10,
		Title,
		Icon,
		Voice,
		Costume,
		KillerTrick,
		Accessory,
		StoryMain = 21,
		StoryChara,
		StorySoulLink,
		StoryStill,
		StoryEvent,
		Shop = 30,
		SoulLinkExp,
		FreeStar = 98,
		Star = 99,
		// RewardPopup names these item types of the larger program; they show only in the list popup.
		TamaTama = 100,
		Numelon,
		Character,
		Time,
		Fragment,
		VipPoint,
		NanashiPiece,
		Stamina
	}
}
