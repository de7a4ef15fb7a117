/*
 * Serves the loader API from the Resources folder instead of asset bundles, as a single
 * DontDestroyOnLoad component made by CreateInstance. Loads become Resources.LoadAsync calls on
 * "bundle/asset" paths, polled every Update, and scene calls go straight to SceneManager. The base
 * class's manifest, queue and download methods are bypassed or report fixed values. When a load
 * returns nothing, the path is retried with each name in AssetLoader.Variants in turn.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;

namespace VELBEVEX.AssetBundle
{
	public class AssetLoaderFromResources : AssetLoaderBase
	{
		private static AssetLoaderFromResources instance = null;
		/// <summary>
		/// Static count of Resources loads in flight; IsLoading reads only this.
		/// </summary>
		private static int loadingCount = 0;

		public static AssetLoaderFromResources CreateInstance() {
			if (instance == null) {
				var go = new GameObject(typeof(AssetLoaderFromResources).ToString());
				instance = go.AddComponent<AssetLoaderFromResources>();
				DontDestroyOnLoad(instance);
			}
			return instance;
		}

		public override bool IsLoading { get { return 0 < loadingCount; } }

		/// <summary>
		/// Does not call the base, so no manifest is loaded and the base FixedUpdate loops never
		/// start.
		/// </summary>
		public override void Initialize(Action completedEvent, Action<AssetBundleException> errorEvent) {
			completedEvent();
		}

		public override void Load<T>(string assetBundleName, string assetName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) {
			this.LoadResources<T>(string.Format("{0}/{1}", assetBundleName, assetName), completedEvent, errorEvent);
		}

		public override void Load<T>(string assetBundleName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) {
			this.LoadResources<T>(assetBundleName, completedEvent, errorEvent);
		}

		/// <summary>
		/// assetBundleName is ignored and errorEvent is never called.
		/// </summary>
		public override void LoadScene(string assetBundleName, string sceneName, LoadSceneMode sceneMode = LoadSceneMode.Additive, Action<Scene> completedEvent = null, Action<AssetBundleException> errorEvent = null) {
			var operation = SceneManager.LoadSceneAsync(sceneName, sceneMode);
			this.UpdateAsObservable().Where(_ => operation.isDone).Take(1).Subscribe(_ => {
				if(completedEvent != null) completedEvent(SceneManager.GetSceneByName(sceneName));
			});
		}

		public override void UnloadScene(string assetBundleName, string sceneName, bool isUnloadScene, Action completedEvent) {
			if(isUnloadScene) {
				SceneManager.UnloadSceneAsync(sceneName).AsAsyncOperationObservable().First(o => o.isDone).Subscribe(_ => {
					if(completedEvent != null) completedEvent();
				});
			}
			else {
				if(completedEvent != null) completedEvent();
			}
		}
		
		/// <summary>
		/// Returns null instead of a queue entry, so callers receive nothing to track.
		/// </summary>
		public override CachedAssetBundleData Download(string assetBundleName, Action completedEvent, Action<AssetBundleException> errorEvent = null, RetryHandlingDelegate retryHandlingEvent = null) {
			completedEvent();
			return null;
		}

		public override float DownloadProgress(string assetBundleName) {
			return 1f;
		}

		public override bool IsAlreadyDownloaded(string assetBundleName, bool isDependencies = false) {
			return false;
		}

		/// <summary>
		/// Clears the singleton so CreateInstance builds a new object; the base Release is not
		/// called.
		/// </summary>
		public override void Release() {
			instance = null;
			Destroy(this.gameObject);
		}
		
		protected override void LoadManifest(string url, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent) {
			// nothing to do
		}

		protected override void LoadBundle(CachedAssetBundleData cachedAssetData, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent) {
			// nothing to do
		}

		private void LoadResources<T>(string resourcePath, Action<T> completedEvent, Action<AssetBundleException> errorEvent, int variantIndex = 0) where T : UnityEngine.Object {
			// A retry increments the count in the same callback that decremented it, so IsLoading
			// stays true across the whole variant chain.
			++loadingCount;

			var loadRequest = Resources.LoadAsync<T>(resourcePath);
			this.UpdateAsObservable().First(_ => loadRequest.isDone).Select(_ => loadRequest.asset as T).Subscribe(res => {
				--loadingCount;

				if(null != res) {
					completedEvent(res);
				}
				else if(AssetLoader.Variants != null && variantIndex < AssetLoader.Variants.Length) {
					// 指定バリアントでLoad出来なかった場合、”{name}.{Variant}”で"{name}"を置き換えてLoad
					var split = resourcePath.Split('/');
					// For "chara/face" with Variants {"hd","sd"} it tries "chara.hd/face", then
					// "chara/face.hd", then the stripped "chara/face" with index 1, then
					// "chara.sd/face", "chara/face.sd" and "chara/face" with index 2, and finally
					// reports ErrorType.Null.
					for(var i = 0; i < split.Length; ++i) {
						var idx = split[i].IndexOf('.');
						if(0 <= idx) {
							// 最初の"."の前までをnameに採用
							split[i] = split[i].Substring(0, idx);
						}
						else {
							// 拡張子を持っていないパスを見つけたら"Variant"を付加
							var findNotext = false;
							for(var s = i + 1; s < split.Length; ++s) {
								if(0 <= split[s].IndexOf('.')) {
									findNotext = true;
									break;
								}
							}
							if(!findNotext) {
								split[i] += string.Format(".{0}", AssetLoader.Variants[variantIndex]);
								break;
							}
						}
					}
					var variantPath = string.Join("/", split);
					// A path with a '.' is a variant still to try at the same index; a path with
					// none has every segment stripped, so the next variant is used.
					if(0 <= variantPath.IndexOf('.')) {
						// Variantが見つかったら見つかったから試す
						this.LoadResources<T>(variantPath, completedEvent, errorEvent, variantIndex);
					}
					else {
						// Variantを調べ尽くしても見つからない場合は調べ尽くせば終わる
						this.LoadResources<T>(variantPath, completedEvent, errorEvent, variantIndex + 1);
					}
				}
				else {
					// Reached when no variant list exists or every variant has been tried.
					errorEvent(new AssetBundleException(ErrorType.Null));
				}
			});
		}
	}
}
