using System;
using UnityEngine;
using UnityEngine.Networking;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// Loader for LoadType.StreamingAssets: the bundles ship with the application, under
	/// StreamingAssets/(platform folder) (AssetBundleUtil.PlatformBaseUrl), so they are read from
	/// there as they are, nothing is downloaded and every bundle counts as downloaded.
	/// </summary>
	public class AssetLoaderFromStreamingAssets : AssetLoaderFromUnityWebRequest
	{
		private static AssetLoaderFromStreamingAssets instance = null;

		public static new AssetLoaderFromStreamingAssets CreateInstance() {
			if (instance == null) {
				var go = new GameObject(typeof(AssetLoaderFromStreamingAssets).ToString());
				instance = go.AddComponent<AssetLoaderFromStreamingAssets>();
				DontDestroyOnLoad(instance);
			}
			return instance;
		}

		public override CachedAssetBundleData Download(string assetBundleName, Action completedEvent, Action<AssetBundleException> errorEvent = null, RetryHandlingDelegate retryHandlingEvent = null) {
			completedEvent();
			return null;
		}

		public override bool IsAlreadyDownloaded(string assetBundleName, bool isDependencies = false) {
			return true;
		}

		public override void Release() {
			base.Release();
			instance = null;
		}

		/// <summary>Read without a hash, so the local file is not copied into the download cache.</summary>
		protected override UnityWebRequest CreateBundleRequest(string assetBundleName) {
			return UnityWebRequestAssetBundle.GetAssetBundle(this.GetAssetBundleUrl(assetBundleName));
		}
	}
}
