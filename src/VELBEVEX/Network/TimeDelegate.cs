/*
 * Callback type that receives a server time value as a 64-bit long.
 */
namespace VELBEVEX.Network
{
	public delegate void TimeDelegate(long serverTime);
}
