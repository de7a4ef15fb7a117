/*
 * Battle phases, from preparation, readiness and the opening demo, through dancing and each side's
 * think time, then killer trick preparation, execution and aftermath for the player, the rival and
 * booked tricks, to the ending demo.
 */
namespace ValdeNor.DanceBattle
{
	public enum DanceBattleState
	{
		Prepare,
		Ready,
		OpeningDemo,
		Dance,
		PlayerThinkOnTime,
		RivalThinkOnTime,
		PlayerKillerTrickPrepare,
		RivalKillerTrickPrepare,
		BookingPlayerKillerTrickPrepare,
		BookingRivalKillerTrickPrepare,
		PlayerKillerTrick,
		RivalKillerTrick,
		BookingKillerTrick,
		AfterPlayerKillerTrick,
		AfterRivalKillerTrick,
		AfterBookingPlayerKillerTrick,
		AfterBookingRivalKillerTrick,
		EndingDemo
	}
}
