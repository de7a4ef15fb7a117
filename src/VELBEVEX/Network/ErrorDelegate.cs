/*
 * Callback type that receives a NetworkException.
 */
namespace VELBEVEX.Network
{
	public delegate void ErrorDelegate(NetworkException exception);
}
