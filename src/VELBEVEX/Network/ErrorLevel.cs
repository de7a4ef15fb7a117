/*
 * Ten levels, from None at zero through AccountNotFound, used to classify network errors.
 */
namespace VELBEVEX.Network
{
	public enum ErrorLevel
	{
		None,
		Warning,
		Critical,
		Others,
		ClientUpdate,
		Maintenance,
		Ban,
		Inquiry,
		BreakSharedKey,
		AccountNotFound
	}
}
