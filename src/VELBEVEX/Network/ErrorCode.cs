/*
 * Numeric error codes grouped in blocks that start at explicit values, and each member without an
 * explicit value takes the previous member's value plus one.
 */
namespace VELBEVEX.Network
{
	public enum ErrorCode
	{
		None,
		MasterDBDataNotFound,
		DataDBDataNotFound,
		DataDBInvalidData,
		ArgumentInvalidData,
		InvalidActionTime,
		DataDBUpdateFailed,
		TabooFileNotFound,
		/// <summary>
		/// Pinning NewResources to 91 leaves codes 8 through 90 unassigned, because
		/// TabooFileNotFound ends the first run at 7.
		/// </summary>
		NewResources = 91,
		PaymentNoneInvalid = 101,
		PaymentCompletedInvalid,
		PaymentProductNotFound,
		PaymentRegisterAgeFailed,
		PaymentMiimMaintenance,
		PaymentMiimVerifyFailed,
		PaymentAquaCountOver,
		/// <summary>
		/// PaymentAquaCountOver falls at 107, so the explicit 108 matches the value implicit
		/// numbering would already give and only fixes it against later inserts.
		/// </summary>
		AllAquaCountOver = 108,
		TransferIsAlready = 201,
		TransferMaintenance,
		TransferGarvetraIDAlready,
		TransferRegisterFailed,
		TransferRegisterNotFound,
		/// <summary>
		/// From here each block starts at 1001, 1101, 1201 and so on, so inserting a member inside
		/// a block shifts every later implicit value in that block. For example, ErrandNotFound
		/// currently resolves to 2004.
		/// </summary>
		TutorialEndAlready = 1001,
		TutorialNameEntryAlready,
		InvalidUserName = 1101,
		InvalidTeamName,
		MainStoryNotOpen = 1201,
		MainStoryAlreadyRead,
		CharaStoryNotOpen,
		CharaStoryAlreadyRead,
		SoulLinkStoryNotOpen,
		SoulLinkStoryAlreadyRead,
		CardNotPossession = 1301,
		KillerTrickNotPossession,
		CostumeNotPossession,
		CardLevelLimit,
		SkillTreeNotOpen,
		SkillTreeAlreadyOpen,
		TeamCharaDuplication,
		ItemShortage = 1401,
		ItemAlreadyUsed,
		AquaShotage,
		StaminaShortage = 1501,
		StaminaLimitOver,
		RivalTeamSelect,
		DanceResultRewardMasterLength,
		DanceResultAlreadyCompleted,
		PresentListError = 1601,
		GachaRateLotteryError = 1701,
		GachaCardLotteryError,
		GachaOutOfServiceError,
		GachaPlayLimitError,
		GachaNotCalcCostError,
		GachaPlayNotHaveCost,
		GachaNotLoadedCost,
		GachaUnsupportedItemType,
		GachaUseItemLackingFreeAqua,
		GachaUseItemLackingAqua,
		MissionNotFoundMissionType = 1801,
		MissionNotFoundMissionTypeDaily,
		MissionCanNotReceiveReward,
		MissionNotFoundMissionTypeDancer,
		MissionDancerSmallerThanCurrent,
		MissionDancerNotFoundRankInMaster,
		MissionCoachSmallerThanCurrent,
		MissionWeeklyNotFoundFirstRankMission,
		MissionWeeklySmallerThanCurrent,
		MissionExpired,
		ShopBuyLimitOver = 1901,
		ShopBuyItemCountOver,
		ShopBuySalesPeriodOver,
		ErrandNotReceive = 2001,
		ErrandOutOfTeam,
		ErrandNotCompleted,
		ErrandNotFound
	}
}
