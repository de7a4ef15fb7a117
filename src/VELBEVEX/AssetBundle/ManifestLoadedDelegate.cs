/*
 * Parameterless callback type for signalling that a manifest has loaded.
 */
namespace VELBEVEX.AssetBundle
{
	public delegate void ManifestLoadedDelegate();
}
