/*
 * Where a load is taken from: Network, StreamingAssets or ResourcesLoad, with Network at zero as
 * the default.
 */
namespace VELBEVEX.AssetBundle
{
	public enum LoadType
	{
		Network,
		StreamingAssets,
		ResourcesLoad
	}
}
