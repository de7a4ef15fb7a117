using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// Loader for LoadType.Network: the manifest and the bundles come from
	/// AssetBundleUtil.PlatformBaseUrl through UnityWebRequestAssetBundle, each bundle with its
	/// manifest hash, so a version already in the download cache is not fetched again. A load asked
	/// for before the manifest has arrived waits for it, and starts fetching it if nobody has.
	/// </summary>
	public class AssetLoaderFromUnityWebRequest : AssetLoaderBase
	{
		private static AssetLoaderFromUnityWebRequest instance = null;

		/// <summary>True while the manifest is being fetched.</summary>
		private bool isManifestLoading = false;
		/// <summary>Error callbacks of the loads waiting for the manifest.</summary>
		private Action<AssetBundleException> manifestErrorEvent;

		public static AssetLoaderFromUnityWebRequest CreateInstance() {
			if (instance == null) {
				var go = new GameObject(typeof(AssetLoaderFromUnityWebRequest).ToString());
				instance = go.AddComponent<AssetLoaderFromUnityWebRequest>();
				DontDestroyOnLoad(instance);
			}
			return instance;
		}

		/// <summary>
		/// A second call while the manifest is on its way is answered with the first one instead of
		/// fetching it again.
		/// </summary>
		public override void Initialize(Action completedEvent, Action<AssetBundleException> errorEvent) {
			if(this.isManifestLoading) {
				this.SetManifestLoadedDelegate(() => completedEvent());
				this.manifestErrorEvent += errorEvent;
				return;
			}

			this.isManifestLoading = true;
			base.Initialize(() => {
				this.isManifestLoading = false;
				this.manifestErrorEvent = null;
				completedEvent();
			},
			(AssetBundleException ex) => {
				this.isManifestLoading = false;
				var waiting = this.manifestErrorEvent;
				this.manifestErrorEvent = null;
				// The loads that waited for the manifest will not run: drop them and tell them.
				base.Release();
				if(null != waiting) waiting(ex);
				errorEvent(ex);
			});
		}

		public override void Load<T>(string assetBundleName, string assetName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) {
			this.WhenManifestLoaded(() => this.LoadFile<T>(assetBundleName, assetName, isAutoUnload, completedEvent, errorEvent, retryHandlingEvent), errorEvent);
		}

		/// <summary>
		/// The asset is named like its bundle; asked for as an AssetBundle, the bundle itself is given.
		/// </summary>
		public override void Load<T>(string assetBundleName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) {
			this.WhenManifestLoaded(() => {
				if(typeof(T) == typeof(UnityEngine.AssetBundle)) {
					this.LoadBundleItself<T>(assetBundleName, isAutoUnload, completedEvent, errorEvent, retryHandlingEvent);
				}
				else {
					this.LoadFile<T>(assetBundleName, assetBundleName, isAutoUnload, completedEvent, errorEvent, retryHandlingEvent);
				}
			}, errorEvent);
		}

		public override void LoadScene(string assetBundleName, string sceneName, LoadSceneMode sceneMode = LoadSceneMode.Additive, Action<Scene> completedEvent = null, Action<AssetBundleException> errorEvent = null) {
			if(null == errorEvent) {
				errorEvent = ex => Debug.LogWarningFormat("LoadScene {0}: {1}", assetBundleName, ex.Message);
			}
			this.WhenManifestLoaded(() => this.LoadSceneFile(assetBundleName, sceneName, sceneMode, completedEvent, errorEvent), errorEvent);
		}

		public override void Release() {
			base.Release();
			instance = null;
			Destroy(this.gameObject);
		}

		protected override void LoadManifest(string url, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent) {
			// The manifest is fetched without a hash, so it never comes from the cache and a new
			// bundle list is seen at once.
			StartCoroutine(this.Fetch(UnityWebRequestAssetBundle.GetAssetBundle(url), null, completedEvent, errorEvent));
		}

		protected override void LoadBundle(CachedAssetBundleData cachedAssetData, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent) {
			StartCoroutine(this.Fetch(this.CreateBundleRequest(cachedAssetData.AssetBundleName), cachedAssetData, completedEvent, errorEvent));
		}

		/// <summary>The request for a bundle, by its manifest hash.</summary>
		protected virtual UnityWebRequest CreateBundleRequest(string assetBundleName) {
			return UnityWebRequestAssetBundle.GetAssetBundle(this.GetAssetBundleUrl(assetBundleName), this.assetBundleManifest.GetAssetBundleHash(assetBundleName), 0);
		}

		/// <summary>
		/// Runs the load at once when the manifest is there; else once it has arrived (fetching it
		/// if nobody is), or gives its error.
		/// </summary>
		private void WhenManifestLoaded(Action loadEvent, Action<AssetBundleException> errorEvent) {
			if(null != this.assetBundleManifest) {
				loadEvent();
				return;
			}

			this.SetManifestLoadedDelegate(() => loadEvent());
			this.manifestErrorEvent += errorEvent;
			if(!this.isManifestLoading) {
				AssetLoader.Initialize(() => { }, ex => Debug.LogWarningFormat("AssetBundleManifest: {0}", ex.Message));
			}
		}

		/// <summary>Gives the bundle itself rather than an asset in it (a download that keeps the bundle).</summary>
		private void LoadBundleItself<T>(string assetBundleName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object {
			if(AssetBundleConfig.IsAppendHashName) {
				string hashName;
				if(this.hashDict.TryGetValue(assetBundleName, out hashName)) {
					assetBundleName = hashName;
				}
			}

			this.Request(assetBundleName, (UnityEngine.AssetBundle ab) => {
				completedEvent(ab as T);
				if(isAutoUnload) this.Unload(assetBundleName);
			},
			(AssetBundleException err) => { this.Unload(assetBundleName); errorEvent(err); },
			retryHandlingEvent);
		}

		/// <summary>
		/// Sends the request and waits for it. A stall of AssetBundleConfig.TimeOutSeconds with no
		/// progress gives Timeout; a 404 NotFound, data that is no bundle Null, any other failure
		/// NotConnected, as DownloadManager sorts them.
		/// </summary>
		private IEnumerator Fetch(UnityWebRequest request, CachedAssetBundleData cachedAssetData, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent) {
			using(request) {
				var operation = request.SendWebRequest();
				float progress = 0f;
				float stopTime = 0f;

				while(!operation.isDone) {
					if(null != cachedAssetData) cachedAssetData.Progress = operation.progress;

					if(progress == operation.progress) {
						stopTime += Time.deltaTime;
						if(stopTime > AssetBundleConfig.TimeOutSeconds) {
							request.Abort();
							Debug.LogWarningFormat("{0}\nerrType={1}", request.url, ErrorType.Timeout);
							errorEvent(new AssetBundleException(ErrorType.Timeout));
							yield break;
						}
					}
					else {
						progress = operation.progress;
						stopTime = 0f;
					}
					yield return null;
				}

				var errorType = ErrorType.None;
				UnityEngine.AssetBundle bundle = null;
				if(request.isNetworkError || request.isHttpError) {
					if(request.responseCode == 404) {
						errorType = ErrorType.NotFound;
					}
					else if(request.error == "Request timeout") {
						errorType = ErrorType.Timeout;
					}
					else {
						errorType = ErrorType.NotConnected;
					}
				}
				else {
					bundle = DownloadHandlerAssetBundle.GetContent(request);
					if(null == bundle) errorType = ErrorType.Null;
				}

				if(ErrorType.None != errorType) {
					Debug.LogWarningFormat("{0}\nerror={1}\nresponseCode={2}\nerrType={3}", request.url, request.error, request.responseCode, errorType);
					errorEvent(new AssetBundleException(errorType));
					yield break;
				}

				if(null != cachedAssetData) cachedAssetData.Progress = 1f;
				completedEvent(bundle);
			}
		}
	}
}
