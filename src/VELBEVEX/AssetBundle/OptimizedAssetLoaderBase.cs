/*
 * Loads several assets of one type from a single bundle in one pass. LoadFiles requests the
 * bundle, starts an async load for each name, waits for all of them, and hands back the results as
 * an array in the order of the names.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace VELBEVEX.AssetBundle
{
	public abstract class OptimizedAssetLoaderBase : AssetLoaderBase
	{
		public abstract void Load<T>(string assetBundleName, IEnumerable<string> assetNames, bool isAutoUnload, Action<T[]> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object;

		protected void LoadFiles<T>(string assetBundleName, IEnumerable<string> assetNames, bool isAutoUnload, Action<T[]> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object
		{
			Request(assetBundleName, ab => {
				var reqs = assetNames.Select(assetName => ab.LoadAssetAsync<T>(assetName).AsAsyncOperationObservable()).ToArray();
				
				Observable.WhenAll(reqs)
				.Subscribe(_reqests => {
					// Success needs just one loaded asset, so names that failed stay as null
					// entries at their positions in the array.
					if (_reqests.Any(req => null != req.asset)) {
						completedEvent(_reqests.Select(req => req.asset).Cast<T>().ToArray());
					}
					else {
						errorEvent(new AssetBundleException(ErrorType.Null));
					}
				}, () => { if (isAutoUnload) { Unload(assetBundleName, false, false);} });
			}, err => {
				// The bundle is unloaded on a request error even when isAutoUnload is false.
				Unload(assetBundleName, false, false);
				errorEvent(err);
			}, retryHandlingEvent);
		}
	}
}
