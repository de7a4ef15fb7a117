/*
 * Adds an async single-name load that returns an observable of a disposable resource, next to the
 * inherited synchronous Load.
 */
using System;
using UniRx;

namespace VELBEVEX.AssetBundle
{
	public interface IResourceLoader<T> : ISyncResourceLoader<T>
	{
		IObservable<IDisposableResource<T>> LoadAsync(string name);
	}
}
