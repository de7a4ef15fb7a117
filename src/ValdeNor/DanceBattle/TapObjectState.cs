/*
 * Tap object states: idle, or with evaluation enabled or disabled.
 */
namespace ValdeNor.DanceBattle
{
	public enum TapObjectState
	{
		Idle,
		EnableEvaluate,
		DisableEvaluate
	}
}
