/*
 * Parameterless callback type used to notify that initialization has finished.
 */
namespace VELBEVEX.Network
{
	public delegate void InitializeDelegate();
}
