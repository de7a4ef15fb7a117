/*
 * Parameterless callback type used to signal a critical network condition.
 */
namespace VELBEVEX.Network
{
	public delegate void CriticalDelegate();
}
