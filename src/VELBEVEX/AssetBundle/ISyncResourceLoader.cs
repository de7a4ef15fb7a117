/*
 * Synchronous load by name, and because T is covariant a loader of a derived type can serve
 * requests for a base type.
 */
namespace VELBEVEX.AssetBundle
{
	public interface ISyncResourceLoader<out T>
	{
		IDisposableResource<T> Load(string name);
	}
}
