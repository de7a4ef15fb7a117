/*
 * Adds a LoadAsync that takes many names and emits arrays of disposable resources through an
 * IObservable, alongside the single-name loaders it inherits.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace VELBEVEX.AssetBundle
{
	public interface IOptimizedResourceLoader<T> : IResourceLoader<T>, ISyncResourceLoader<T>
	{
		IObservable<IDisposableResource<T>[]> LoadAsync(IEnumerable<string> name);
	}
}
