/*
 * Three quality tiers, with Low at zero as the default value.
 */
namespace VELBEVEX
{
	public enum Spec
	{
		Low,
		Medium,
		High
	}
}
