/*
 * Device platforms, where Others is -1, so Unknown takes 0 and IOS starts at 1.
 */
namespace VELBEVEX.Network
{
	public enum PlatformType
	{
		Others = -1,
		Unknown,
		IOS,
		Android,
		Kindle
	}
}
