/*
 * Failure categories for asset bundle loads, with None at zero meaning no error.
 */
namespace VELBEVEX.AssetBundle
{
	public enum ErrorType
	{
		None,
		NotFound,
		Null,
		Timeout,
		NotConnected
	}
}
