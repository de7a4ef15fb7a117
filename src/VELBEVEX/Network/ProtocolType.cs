/*
 * Choice of transport scheme, with Http at zero as the default and Https at one.
 */
namespace VELBEVEX.Network
{
	public enum ProtocolType
	{
		Http,
		Https
	}
}
