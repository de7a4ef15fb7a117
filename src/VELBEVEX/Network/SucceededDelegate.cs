/*
 * Parameterless callback type invoked on success.
 */
namespace VELBEVEX.Network
{
	public delegate void SucceededDelegate();
}
