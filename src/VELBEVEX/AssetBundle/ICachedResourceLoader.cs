/*
 * Loader contract that joins async loading, sync loading, IDisposable and a parameterless
 * UnloadAll.
 */
using System;

namespace VELBEVEX.AssetBundle
{
	public interface ICachedResourceLoader<T> : IResourceLoader<T>, ISyncResourceLoader<T>, IDisposable
	{
		void UnloadAll();
	}
}
