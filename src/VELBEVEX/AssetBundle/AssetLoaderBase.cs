/*
 * Queues asset bundle requests and loads them one at a time from FixedUpdate-driven UniRx loops,
 * after a manifest bundle supplies dependency lists, content hashes and a
 * short-name-to-hashed-name table. Initialize must finish first: it fills the manifest and
 * hashDict, then StartRequest begins the loops, which stop once Release sets the manifest back to
 * null. Request, LoadAssetRequest and the Load and Download entry points append
 * CachedAssetBundleData entries to cachedAssetList, dependencies ahead of the bundle that needs
 * them. The picker takes the first unfinished entry while no load is in flight and no error is
 * pending, and Unload releases entries and drops them from the list once they end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;

namespace VELBEVEX.AssetBundle
{
	public abstract class AssetLoaderBase : MonoBehaviour
	{
		private const string ManifestBundleName = "AssetBundleManifest";
		
		protected AssetBundleManifest assetBundleManifest = null;
		/// <summary>
		/// Load queue in insertion order. Ended entries remain until Unload removes them, so
		/// Request and GetCachedAssetBundleData skip ended entries and one name can appear more
		/// than once.
		/// </summary>
		protected LinkedList<CachedAssetBundleData> cachedAssetList = new LinkedList<CachedAssetBundleData>();
		/// <summary>
		/// Maps a bundle name with its last "_" part removed to the full manifest name; it is
		/// consulted only when AssetBundleConfig.IsAppendHashName is set.
		/// </summary>
		protected Dictionary<string, string> hashDict = new Dictionary<string, string>();

		/// <summary>
		/// Bundle currently handed to the abstract LoadBundle; while it is non-null the picker
		/// starts nothing else.
		/// </summary>
		protected CachedAssetBundleData loadingAsset = null;
		/// <summary>
		/// Copy of loadingAsset taken at the start of each FixedUpdate tick, so DownloadProgress
		/// can tell a load that started this tick from one already running.
		/// </summary>
		protected CachedAssetBundleData previousAsset = null;


		public virtual bool IsLoading {
			get { 
				// True while a manifest-loaded callback waits to run or any queued entry has not
				// reached IsEnd.
				return ManifestLoadedEvent != null ||  cachedAssetList != null && 0 < cachedAssetList.Count && cachedAssetList.Any (l => !l.IsEnd);
			}
		}

		public virtual AssetBundleException Exception { get; protected set; }
		public AssetBundleManifest AssetBundleManifest { get { return this.assetBundleManifest; } }
		public Dictionary<string, string> HashDict { get { return this.hashDict; } }
		public IEnumerable<CachedAssetBundleData> CachedAssetList {
			get { 
				return this.cachedAssetList;
			}
		}

		/// <summary>
		/// Static, so callbacks are shared by every loader instance; StartRequest fires and clears
		/// it on a FixedUpdate once the manifest exists.
		/// </summary>
		protected static event ManifestLoadedDelegate ManifestLoadedEvent;


		public virtual void Initialize(Action completedEvent, Action<AssetBundleException> errorEvent) {
			// A second call after success completes synchronously without reloading the manifest.
			if(null != this.assetBundleManifest) {
				completedEvent();
				return;
			}

			// The manifest bundle is named after the platform folder plus the configured
			// extension, appended to the platform base URL.
			var url = AssetBundleUtil.PlatformBaseUrl.UrlCombine(AssetBundleUtil.PlatformFolderForAssetBundles + AssetBundleConfig.FilenameExtension);
			this.LoadManifest(url, (UnityEngine.AssetBundle bundle) => {
				if(bundle != null) {
					this.assetBundleManifest = bundle.LoadAsset<AssetBundleManifest>(ManifestBundleName);
					
					// make dictionary
					var names = this.assetBundleManifest.GetAllAssetBundles();
					this.hashDict.Clear();
					foreach(var name in names) {
						// Bundle names are expected to carry a "_suffix"; a name without '_' is
						// used as its own key. Example: "ui_abc123" maps key "ui" to
						// "ui_abc123".
						var idx = name.LastIndexOf('_');
						var newName = idx < 0 ? name : name.Remove(idx);
						// On a clash the first name returned by the manifest wins: "ui_a" then
						// "ui_b" both reduce to "ui", and "ui" maps to "ui_a".
						if(!this.hashDict.ContainsKey(newName)) this.hashDict[newName] = name;
					}
					
					// Unloading with false frees the bundle but keeps the manifest object already
					// loaded from it usable.
					bundle.Unload(false);
					bundle = null;

					// The loops start before completedEvent runs, so loads issued from the
					// callback are picked up on the next FixedUpdate.
					this.StartRequest();
					completedEvent();
				} else {
					errorEvent(new AssetBundleException(ErrorType.Null));
				}
			},
			(AssetBundleException ex) => { errorEvent(ex); });
		}

		public abstract void Load<T>(string assetBundleName, string assetName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object;

		public abstract void Load<T>(string assetBundleName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object;

		public abstract void LoadScene(string assetBundleName, string sceneName, LoadSceneMode sceneMode = LoadSceneMode.Additive, Action<Scene> completedEvent = null, Action<AssetBundleException> errorEvent = null);

		/// <summary>
		/// With isUnloadScene the bundle is unloaded only after the scene unload operation reports
		/// done; a name missing from hashDict is used as given in both branches.
		/// </summary>
		public virtual void UnloadScene(string assetBundleName, string sceneName, bool isUnloadScene, Action completedEvent) {
			if(isUnloadScene) {
				if(AssetBundleConfig.IsAppendHashName && hashDict.ContainsKey(assetBundleName)) assetBundleName = hashDict[assetBundleName];
				SceneManager.UnloadSceneAsync(sceneName)
					.AsAsyncOperationObservable()
					.First(o => null == o || o.isDone)
					.Subscribe(_ => {
						// シーン自体のアンロードは、シーンが確実に無くなるAsAsyncOperationObservableで判定することとする
						this.Unload(assetBundleName);

						if(null != completedEvent) completedEvent();
					});
			}
			else {
				if(AssetBundleConfig.IsAppendHashName) {
					try {
						assetBundleName = hashDict[assetBundleName];
					}
					catch {
					}
				}
				this.Unload(assetBundleName);
				if(null != completedEvent) completedEvent();
			}
		}

		/// <summary>
		/// Queues a standalone entry without dependencies, bypassing the duplicate check in
		/// Request, and unloads it once it loads or fails, so the call only fills the download
		/// cache. The name is not mapped through hashDict.
		/// </summary>
		public virtual CachedAssetBundleData Download(string assetBundleName, Action completedEvent, Action<AssetBundleException> errorEvent = null, RetryHandlingDelegate retryHandlingEvent = null) {
			var request = this.LoadAssetRequest(assetBundleName,
				(asset) => { this.Unload(assetBundleName); completedEvent(); },
				(AssetBundleException err) => { this.Unload(assetBundleName); if(null != errorEvent) errorEvent(err); },
				retryHandlingEvent);

			return request;
		}

		public virtual float DownloadProgress() {
			// The picker copies loadingAsset into previousAsset each tick, so the two differ from
			// the moment a load starts until the next tick; that window reports 1, otherwise the
			// loading entry's progress, or 0 when idle.
			if(this.previousAsset != this.loadingAsset) {
				return 1f;
			}
			else {
				return loadingAsset != null ? this.DownloadProgress(this.loadingAsset.AssetBundleName) : 0f;
			}
		}

		protected string GetAssetBundleUrl(string assetBundleName) {
			var url = AssetBundleUtil.PlatformBaseUrl.UrlCombine(assetBundleName.ToLower());
			return url;
		}


		/// <summary>
		/// Matches the first entry with the lowered name, ended or not; an unknown name reports 0.
		/// </summary>
		public virtual float DownloadProgress(string assetBundleName) {
			var lowerName = assetBundleName.ToLower();
			var e = this.cachedAssetList.FirstOrDefault(asset => asset.AssetBundleName == lowerName);
			return e != null ? e.TotalProgress : 0f;
		}

		/// <summary>
		/// The queue entry of the bundle (by its hashed name when IsAppendHashName), queued now if
		/// it is not there yet, so that its progress can be watched before it loads.
		/// </summary>
		public virtual CachedAssetBundleData GetCachedAssetBundleData(string assetBundleName) {
			if(AssetBundleConfig.IsAppendHashName) {
				try {
					assetBundleName = hashDict[assetBundleName];
				}
				catch {
				}
			}
			var lowerName = assetBundleName.ToLower();
			var cached = this.cachedAssetList.FirstOrDefault(l => l.AssetBundleName == lowerName && !l.IsEnd);
			// The empty callbacks queue the bundle and its dependencies without reacting to their
			// result.
			return cached ?? this.Request(assetBundleName, (UnityEngine.AssetBundle ab) => { }, (AssetBundleException ex) => { });
		}

		public virtual bool IsAlreadyDownloaded(string assetBundleName, bool isDependencies = false) {
			// Returns false until this loader has a manifest and AssetLoader reports it is
			// initialized.
			if(null == this.assetBundleManifest || !AssetLoader.IsInitialized) {
				return false;
			}

			if(AssetBundleConfig.IsAppendHashName) {
				try {
					assetBundleName = hashDict[assetBundleName];
				}
				catch {
				}
			}

			// Checked against Unity's cache by URL and the manifest's hash, so an older cached
			// version of the bundle counts as not downloaded.
			if(!UnityEngine.Caching.IsVersionCached(this.GetAssetBundleUrl(assetBundleName), this.assetBundleManifest.GetAssetBundleHash(assetBundleName))) {
				// MainAssetを保持していない
				return false;
			}

			if (isDependencies)
			{
				// GetDependenciesBundleName cannot return null here because the manifest was
				// checked above.
				if (GetDependenciesBundleName(assetBundleName).Any(dependencyAssetName => {
					return !UnityEngine.Caching.IsVersionCached(this.GetAssetBundleUrl(dependencyAssetName), this.assetBundleManifest.GetAssetBundleHash(dependencyAssetName));
				}))
				{
					// 依存性を持つなら、依存先もbundleを落としている
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Releases every entry with true, then drops the manifest so the StartRequest loops end at
		/// their next tick, and discards pending manifest callbacks; Initialize is needed again
		/// before loading.
		/// </summary>
		public virtual void Release() {
			foreach (var asset in this.cachedAssetList)
				asset.Release(true);
			
			this.cachedAssetList.Clear();
			this.assetBundleManifest = null;
			ManifestLoadedEvent = null;
		}

		protected void SetManifestLoadedDelegate(ManifestLoadedDelegate manifestLoadedEvent) {
			ManifestLoadedEvent += manifestLoadedEvent;
		}

		protected void StartRequest() {
		    this.FixedUpdateAsObservable()
		        .TakeWhile(_ => null != assetBundleManifest)
		        .Where(_ => null != ManifestLoadedEvent)
		        .Subscribe(_ => {
		            // The event is cleared before it is invoked, so handlers added during the call
		            // wait for a later tick instead of running now.
		            var e = ManifestLoadedEvent;
		            ManifestLoadedEvent = null;
		            e();
		        });
		
		    // Picker: it records previousAsset every tick, then starts the head-most entry that is
		    // neither completed nor ended, but only while nothing is loading and no Exception
		    // awaits retry handling.
		    this
		        .FixedUpdateAsObservable()
		        .TakeWhile(_ => null != assetBundleManifest)
		        .Do(_ => { previousAsset = this.loadingAsset; })
		        .Where(_ => null == this.loadingAsset && null == this.Exception)
		        .Select(_ => cachedAssetList.FirstOrDefault(l => !l.IsLoadCompleted && !l.IsEnd))
		        .Where(asset => null != asset)
		        .Subscribe(asset => this.LoadBundle(asset));

		    // Sets the frame rate to 60 while AssetLoader is loading and the DownloadManager is
		    // not downloading, else 30.
		    this
		        .ObserveEveryValueChanged(_ => AssetLoader.IsLoading && !Game.Require.DontDestroy<ValdeNor.Download.DownloadManager>.Instance.IsDownloading)
		        .Subscribe(isLoading => {
		            Application.targetFrameRate = isLoading ? 60 : 30;
		            // Follows AssetLoader.IsLoading alone, read when the combined value changes:
		            // 0.01 s gives 100 FixedUpdate ticks per second, 0.02 s gives 50, so the
		            // picker runs more often while loading.
		            Time.fixedDeltaTime = AssetLoader.IsLoading ? 0.01f : 0.02f;
		        });
		}

		#region DLP

		private void SetLoadingAssetFlag(CachedAssetBundleData asset) {
			this.loadingAsset = asset;
			this.loadingAsset.IsStartLoading = true;
		}

		/// <summary>
		/// Marks the entry as loading and hands it to the subclass. On success it goes straight to
		/// the next unfinished entry from the list head instead of waiting for a tick, so
		/// dependencies, queued ahead of their main bundle, load first.
		/// </summary>
		private void LoadBundle(CachedAssetBundleData asset) {
			this.SetLoadingAssetFlag(asset);
			this.LoadBundle(asset,
				(UnityEngine.AssetBundle bundle) => {
					// An entry released while its bundle was in flight gets no data; the bundle is
					// unloaded together with all its objects.
					if(!this.loadingAsset.IsReleased) {
						this.loadingAsset.LoadCompleted(bundle);
					}
					else {
						bundle.Unload(true);
					}

					// 依存AssetBundleの読み込みが重くなるようなので、先頭から走査するように変更
					loadingAsset = null;
					previousAsset = null;
					var nextAsset = cachedAssetList.FirstOrDefault(l => !l.IsLoadCompleted && !l.IsEnd);
					if(null != nextAsset) {
						this.LoadBundle(nextAsset);
					}

				},
				(AssetBundleException ex) => {
					// A non-null Exception stops the picker until one of the handlers below clears
					// it.
					this.Exception = ex;
					AssetLoader.RetryHandling(
						ex, 
						() => { 
							// This handler leaves the entry queued and not completed, so the
							// picker loads it again on the next tick.
							loadingAsset = null;
							previousAsset = null;
							this.Exception = null;
						}, 
						() => {
							// MainAssetのError発行で、MainAssetをキャンセル
							try {
								// The second and third handlers fail the entry, remove it from the
								// queue and clear the error; only the second also calls
								// AssetLoader.Release.
								this.loadingAsset.Error(ex);
							}
							catch {
								// 依存先がエラーのときは、mainAssetが発行済みなのでErrorを返すと上で例外が発生する
							}
							// AssetBundleに限れば読む予定が無くなるから追加順で消える
							this.cachedAssetList.Remove(this.loadingAsset);
							loadingAsset = null;
							previousAsset = null;
							this.Exception = null;
							
							AssetLoader.Release();
						},
						() => {
							// 依存AssetBundleのError発行で、MainAssetは独立してるのでEndしない
							try {
								this.loadingAsset.Error(ex);
							}
							catch {
								// 依存先がエラーのときは、mainAssetが発行済みなのでErrorを返すと上で例外が発生する
							}
							// AssetBundleに限れば読む予定が無くなるから追加順で消える
							this.cachedAssetList.Remove(this.loadingAsset);
							this.loadingAsset = null;
							previousAsset = null;
							this.Exception = null;
						},
						this.loadingAsset.RetryHandlingEvent);
				});
		}

		/// <summary>
		/// Returns the live entry for the name, adding the callbacks to it if one exists. Otherwise
		/// it first requests every dependency recursively, so each is appended before the bundle
		/// that needs it. Example: "a" needing "b" queues "b" then "a"; a later request for "c"
		/// needing "b" reuses the live "b" entry.
		/// </summary>
		protected CachedAssetBundleData Request(string assetBundleName, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent = null) {
			var lowerName = assetBundleName.ToLower();
			var cached = this.cachedAssetList.FirstOrDefault(l => l.AssetBundleName == lowerName && !l.IsEnd);
           
			if(null != cached) {
				cached.Register(completedEvent, errorEvent);
			}
			else {
				var dependencies = this.assetBundleManifest.GetAllDependencies(assetBundleName);
				var dependenciesArray = new List<CachedAssetBundleData>();
				foreach(var dependency in dependencies) {
                    if (assetBundleName.Contains("scenes/field/"))
                    {
                        UnityEngine.Debug.Log(dependency);
                    }
					// Dependencies report errors to the caller's errorEvent but have no completion
					// callback of their own.
					var dependenciesCached = this.Request(dependency, (UnityEngine.AssetBundle ab) => { }, errorEvent, retryHandlingEvent);
					dependenciesArray.Add(dependenciesCached);
				}
				
				cached = new CachedAssetBundleData(lowerName, dependenciesArray.ToArray(), completedEvent, errorEvent, retryHandlingEvent);
				this.cachedAssetList.AddLast(cached);
			}

			return cached;
		}

		#endregion DLP

		/// <summary>
		/// An unmapped name fails with NotFound when IsAppendHashName is set. With isAutoUnload the
		/// bundle is unloaded after a null asset, an exception, or on completion after
		/// completedEvent has run; a failed bundle load always unloads it.
		/// </summary>
		protected void LoadFile<T>(string assetBundleName, string assetName, bool isAutoUnload, Action<T> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent) where T : UnityEngine.Object {
			if(AssetBundleConfig.IsAppendHashName) {
				try {
					assetBundleName = hashDict[assetBundleName];
				}
				catch {
					errorEvent(new AssetBundleException(ErrorType.NotFound));
					return;
				}
			}

			this.Request(assetBundleName, (UnityEngine.AssetBundle ab) => {
				var req = ab.LoadAssetAsync<T>(assetName);		// LoadAssetしないとLoadSceneになる
				req
					.AsAsyncOperationObservable()
					.Subscribe(_req => {
						if(_req.asset != null) {
							completedEvent(_req.asset as T);
						}
						else
						{
							if (isAutoUnload)
								this.Unload(assetBundleName);

							errorEvent(new AssetBundleException(ErrorType.Null));
						}
					},
					(Exception ex) => { 
						if (isAutoUnload)
							this.Unload(assetBundleName);

						errorEvent(new AssetBundleException(ErrorType.Null)); 
					}
					, () => { 
						if (isAutoUnload)
							this.Unload(assetBundleName);
					});
				},
				(AssetBundleException err) => { this.Unload(assetBundleName); errorEvent(err); },
				retryHandlingEvent);
		}

		/// <summary>
		/// Waits for the bundle and its dependencies, then loads the scene by name and polls isDone
		/// on FixedUpdate; completedEvent may be null.
		/// </summary>
		protected void LoadSceneFile(string assetBundleName, string sceneName, LoadSceneMode sceneMode, Action<Scene> completedEvent, Action<AssetBundleException> errorEvent) {
			if(AssetBundleConfig.IsAppendHashName) {
				try {
					assetBundleName = hashDict[assetBundleName];
				}
				catch {
					errorEvent(new AssetBundleException(ErrorType.NotFound));
					return;
				}
			}
			this.Request(assetBundleName, (UnityEngine.AssetBundle ab) => {
				var operation = SceneManager.LoadSceneAsync(sceneName, sceneMode);	// シーンをロードすれば結果的にBundle読み込む
				this.FixedUpdateAsObservable().First(_ => operation.isDone).Subscribe(_ => {
					if(completedEvent != null) completedEvent(SceneManager.GetSceneByName(sceneName));
				});
			},
				(AssetBundleException err) => { this.Unload(assetBundleName); errorEvent(err); },
				null);	// 無いの分かってロードしてるので考慮しない
		}

		/// <summary>
		/// Releases the first entry with the lowered name, ended or not; Release returns the
		/// entries to drop, each removed from the queue on the first tick it reports IsEnd, with
		/// the watch disposed along with this GameObject.
		/// </summary>
		public void Unload(string mainAssetBundle, bool isForceRelease = false, bool unloadFlag = false) {
			var lowerMainAssetBundle = mainAssetBundle.ToLower();
			var cached = this.cachedAssetList.FirstOrDefault(l => l.AssetBundleName == lowerMainAssetBundle);
			if(null != cached) {
				var list = cached.Release(unloadFlag, isForceRelease);
				foreach(var candidate in list) {
					this.FixedUpdateAsObservable().Where(_ => candidate.IsEnd).Subscribe(_ => this.cachedAssetList.Remove(candidate)).AddTo(gameObject);
				}
			}
		}



        /// <summary>
        /// Returns null before Initialize; otherwise the manifest's full dependency list with
        /// duplicates removed.
        /// </summary>
        public string[] GetDependenciesBundleName(string mainAssetBundleName)
        {
            if (this.assetBundleManifest == null)
            {
                return null;
            }

            List<string> dependenceFileNames = new List<string>();
            string[] referenceNames = this.assetBundleManifest.GetAllDependencies(mainAssetBundleName);
            dependenceFileNames.AddRange(referenceNames);
            return dependenceFileNames.Distinct().ToArray();
        }


		/// <summary>
		/// Appends a new entry on every call without checking for an existing one, so two calls
		/// queue the bundle twice.
		/// </summary>
		protected CachedAssetBundleData LoadAssetRequest(string assetBundleName, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent, RetryHandlingDelegate retryHandlingEvent = null) {
			var lowerName = assetBundleName.ToLower();
			var cached = new CachedAssetBundleData(lowerName, null, completedEvent, errorEvent, retryHandlingEvent);
			this.cachedAssetList.AddLast(cached);
			
			return cached;
		}

		/// <summary>
		/// A null bundle passed to completedEvent makes Initialize fail with ErrorType.Null.
		/// </summary>
		protected abstract void LoadManifest(string url, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent);
		/// <summary>
		/// The queue stays busy until one of these callbacks runs, since loadingAsset is cleared
		/// only there.
		/// </summary>
		protected abstract void LoadBundle(CachedAssetBundleData cachedAssetData, Action<UnityEngine.AssetBundle> completedEvent, Action<AssetBundleException> errorEvent);
	}
}
