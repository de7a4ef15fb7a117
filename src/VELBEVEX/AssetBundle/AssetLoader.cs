#pragma warning disable 0168

using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace VELBEVEX.AssetBundle
{	
	/// <summary>
	/// アセットバンドル読み込み、管理のエントリーポイント
	/// </summary>
	public class AssetLoader
	{
		/// <summary>
		/// アクティブで使用するvariantのセット
		/// </summary>
		/// <value>The variants.</value>
		public static string[] Variants { get; set; }
		/// <summary>
		/// 初期化処理が呼ばれはじめているか
		/// </summary>
		public static bool IsInitialized { get; private set; }
		/// <summary>
		/// 読み込み中かどうか
		/// </summary>
		/// <value><c>true</c> if this instance is loading; otherwise, <c>false</c>.</value>
		public static bool IsLoading { get { return Loader.IsLoading; } }
		/// <summary>
		/// 発生した例外
		/// </summary>
		/// <value>The error message.</value>
		public static AssetBundleException Exception { get { return Loader.Exception; } }
		/// <summary>
		/// キャッシュしているアセットリスト
		/// </summary>
		/// <value>The cached asset list.</value>
		public static IEnumerable<CachedAssetBundleData> CachedAssetList {
			get { return null != loader ? loader.CachedAssetList : null; }
		}
		/// <summary>
		/// アップロードされているハッシュリスト
		/// </summary>
		/// <value>The hash dict.</value>
		public static Dictionary<string, string> HashDict {
			get { return null != loader ? loader.HashDict : null; }
		}

		/// <summary>
		/// DLやファイルIOの読み込み事故が起きた時に行うハンドリングイベント
		/// </summary>
		public static event RetryHandlingDelegate RetryHandlingEvent;

		/// <summary>
		/// 読み込みが終了したかどうか(コルーチン用)
		/// </summary>
		/// <value>The load completed as observable.</value>
		public static IObservable<Unit> LoadCompletedAsObservable {
			// Emits once on the first frame the loader reports no load in progress; if nothing is
			// loading it completes on the next frame.
			get {
				return Loader
					.UpdateAsObservable()
					.Where(_ => !IsLoading)
					.Take(1);
			}
		}

		// AssetLoaderをインスタンス化して使う場合も考慮して
		// loaderの提供経路はAssetLoader.Loaderで統一してある

		static AssetLoaderBase loader = null;
		/// <summary>
		/// Lazily creates one loader per process from AssetBundleConfig.LoadType; an unlisted
		/// LoadType leaves it null and every caller then throws.
		/// </summary>
		static AssetLoaderBase Loader {
			get {
				if (null == loader) {
					// 読み込み方法に応じてインスタンス化
					switch (AssetBundleConfig.LoadType) {
					case LoadType.Network:
						loader = AssetLoaderFromUnityWebRequest.CreateInstance();
						break;
					case LoadType.StreamingAssets:
						loader = AssetLoaderFromStreamingAssets.CreateInstance();
						break;
					case LoadType.ResourcesLoad:
						loader = AssetLoaderFromResources.CreateInstance();
						break;
					}
				}
				return loader;
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="completedEvent">Completed event.</param>
		/// <param name="errorEvent">Error event.</param>
		public static void Initialize(Action completedEvent, Action<AssetBundleException> errorEvent)
		{
			// Repeated calls before completion all reach the loader, because the flag is set only
			// when the first load finishes.
			if (!IsInitialized) {
				// IsInitialized is set only after the caller's own completion handlers run, since
				// this handler is appended to the end of the delegate.
				completedEvent += () => {
					IsInitialized = true;
				};
				Loader.Initialize(completedEvent, errorEvent);
			}
		}

		/// <summary>
		/// AssetBundle内のアセットをロード
		/// </summary>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="assetName">Asset name.</param>
		/// <param name="isAutoUnload">If set to <c>true</c> is auto unload.</param>
		public static IObservable<T> LoadAsObservable<T>(string assetBundleName, string assetName, bool isAutoUnload = true, RetryHandlingDelegate retryHandlingEvent = null) where T : UnityEngine.Object
		{
			return Observable.Create<T>(observer => {
				Loader.Load<T>(assetBundleName, assetName, isAutoUnload, (obj) => {
					observer.OnNext(obj);
					observer.OnCompleted();
				}, (ex) => {
					observer.OnError(ex);
				}, retryHandlingEvent);
				// Disposing the subscription does not cancel the underlying load; the callbacks
				// still fire and simply reach a detached observer.
				return Disposable.Create(() => { });
			});
		}

		/// <summary>
		/// AssetBundle内のアセットをロード (assetNameにasetBundleNameを使用)
		/// </summary>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="isAutoUnload">If set to <c>true</c> is auto unload.</param>
		public static IObservable<T> LoadAsObservable<T>(string assetBundleName, bool isAutoUnload = true, RetryHandlingDelegate retryHandlingEvent = null) where T : UnityEngine.Object
		{
			return Observable.Create<T>(observer => {
				Loader.Load<T>(assetBundleName, isAutoUnload, (obj) => {
					observer.OnNext(obj);
					observer.OnCompleted();
				}, (ex) => {
					observer.OnError(ex);
				}, retryHandlingEvent);
				return Disposable.Create(() => { });
			});
		}
		/// <summary>
		/// AssetBundle内のアセットを複数まとめてロード(ただし配列に入っているassetBundleNameは同じバンドル内にいないとエラーになる)
		/// </summary>
		public static IObservable<T[]> LoadAsObservable<T>(string assetBundleName, IEnumerable<string> assetNames, bool isAutoUnload = true, RetryHandlingDelegate retryHandlingEvent = null) where T : UnityEngine.Object
		{
			// Only optimized loaders can load several assets from one bundle in a single request;
			// other loaders fall back to one load per asset.
			var optLoader = Loader as OptimizedAssetLoaderBase;

			// 最適化loaderの場合
			if (null != optLoader) {
				return Observable.Create<T[]>(observer =>  {
					optLoader.Load<T>(assetBundleName, assetNames, isAutoUnload, (objs) => {
						try {
							observer.OnNext(objs);
							observer.OnCompleted();
						} catch (Exception ex) {
							observer.OnError(ex);
						}
					}, (ex) => {
						observer.OnError(ex);
					}, retryHandlingEvent);
					return Disposable.Create(() => { });
				});
			}

			// 通常loaderの場合
			return assetNames
				.Select((assetName, i) => // それぞれのassetを取得
			        LoadAsObservable<T>(assetBundleName, assetName, isAutoUnload, retryHandlingEvent)
			        .Select(obj => new KeyValuePair<T, int>(obj, i))) // i番目のKeyValueにして、
				.Merge() // Mergeすると(値, 要求順番) が完了順で取得できる
				.ToList() // 全て揃うまでListで受け取ってから
				.Select(list => list.OrderBy(pair => pair.Value) // 並び替えて要求順番にする
				        .Select(pair => pair.Key) // 値だけにして
				        .ToArray()); // 配列に返す
		}

		/// <summary>
		///  AssetBundleからSceneをロード
		/// </summary>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="sceneMode">Scene mode.</param>
		/// <returns>The scene as observable.</returns>
		public static IObservable<Unit> LoadSceneAsObservable(string assetBundleName, LoadSceneMode sceneMode = LoadSceneMode.Additive)
		{
			return Observable.Create<Unit>(observer => {
				// The scene name is the text after the last '/'; a name without '/' gives
				// LastIndexOf -1, so the whole string is used.
				var sceneName = assetBundleName.Substring(assetBundleName.LastIndexOf('/') + 1);
				Loader.LoadScene(assetBundleName, sceneName, sceneMode, 
				                 (obj) => {
									try {
										observer.OnNext(Unit.Default);
										observer.OnCompleted();
					                } catch (Exception ex) {
						                observer.OnError(ex);
					                }}, (ex) => {
					observer.OnError(ex);
				});
				return Disposable.Create(() => { });
			});
		}

		/// <summary>
		/// 指定のAssetBundleをダウンロードのみして破棄する、ダウンロードの進捗が返ってくる
		/// </summary>
		public static IObservable<float> DownloadAsObservable(string assetBundleName, RetryHandlingDelegate retryHandlingEvent = null)
		{
			return Observable.Create<float>(observer => {
				IDisposable disp = null;
				var assetData = Loader.GetCachedAssetBundleData(assetBundleName);
				// Reports per-frame progress until the load completes or any loader exception
				// appears, skipping frames where IsStartLoading is still true.
				disp = Loader
					.UpdateAsObservable()
					.TakeWhile(_ => null == AssetLoader.Loader.Exception && !assetData.IsLoadCompleted)
					.Where(_ => !assetData.IsStartLoading)
					.Select(_ => assetData.Progress)
					.Subscribe(rate => {
						try {
							observer.OnNext(rate);
						} catch (Exception ex) {
							observer.OnError(ex);
							disp.Dispose();
						}
					}, () => {
						observer.OnCompleted();
						disp.Dispose();
					});

				// Loads the bundle with auto-unload off, so the downloaded bundle stays cached
				// until it is unloaded explicitly.
				Loader.Load<UnityEngine.AssetBundle>(assetBundleName, false, (ret) => {
					try {
						// The final 1f is sent by the load callback because the polling stream
						// stops once IsLoadCompleted is set and may never show full progress.
						observer.OnNext(1f);
						// disp is assigned before Load starts, but the null check still guards a
						// callback that might run synchronously.
						if (null != disp) { 
							disp.Dispose(); 
						}
						observer.OnCompleted();
					} catch(Exception ex) {
						observer.OnError(ex);
					}
				}, (ex) => {
					observer.OnError(ex);
				}, retryHandlingEvent);

				return Disposable.Create(() => { });
			});
		}

		/// <summary>
		/// Scene読み込み(AssetBundleNameのディレクトリ部分がScene名になる)
		/// </summary>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="sceneMode">Scene mode.</param>
		/// <param name="completedEvent">Completed event.</param>
		/// <param name="errorEvent">Error event.</param>
		public static void LoadScene (string assetBundleName, LoadSceneMode sceneMode = LoadSceneMode.Additive, Action<Scene> completedEvent = null, Action<AssetBundleException> errorEvent = null)
		{
			var sceneName = assetBundleName.Substring(assetBundleName.LastIndexOf('/') + 1);
			Loader.LoadScene(assetBundleName, sceneName, sceneMode, completedEvent, errorEvent);
		}
		
		/// <summary>
		/// Sceneアンロード
		/// </summary>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="isUnloadScene">If set to <c>true</c> is unload scene.</param>
		/// <param name="completedEvent">Completed event.</param>
		public static void UnloadScene(string assetBundleName, bool isUnloadScene = true, Action completedEvent = null)
		{
			var sceneName = assetBundleName.Substring(assetBundleName.LastIndexOf('/') + 1);
			// Only the bundle name is lower-cased here; the scene name keeps its original case.
			Loader.UnloadScene(assetBundleName.ToLower(), sceneName, isUnloadScene, completedEvent);
		}
		
		/// <summary>
		/// アセットのアンロード
		/// </summary>
		/// <param name="assetBundleName">Asset bundle name.</param>
		/// <param name="isForceRelease">If set to <c>true</c> is force release.</param>
		/// <param name="unloadFlag">If set to <c>true</c> is unload flag.</param>
		public static void UnloadAsset(string assetBundleName, bool isForceRelease = false, bool unloadFlag = false)
		{
			Loader.Unload(assetBundleName, isForceRelease, unloadFlag);
		}
		
		/// <summary>
		/// ダウンロードの進捗取得(全アセットバンドル)
		/// </summary>
		/// <returns>The progress.</returns>
		public static float DownloadProgress()
		{
			return Loader.DownloadProgress();
		}

		/// <summary>
		/// ダウンロードの進捗取得 (指定のアセットのDL進捗)
		/// </summary>
		/// <returns>The progress.</returns>
		public static float DownloadProgress(string assetBundleName)
		{
			return Loader.DownloadProgress(assetBundleName);
		}

		/// <summary>
		/// ダウンロード済みのアセットバンドルか確認
		/// </summary>
		/// <returns><c>true</c>, if already downloaded was ared, <c>false</c> otherwise.</returns>
		/// <param name="assetBundleName">Asset bundle name.</param>
		public static bool IsAlreadyDownloaded(string assetBundleName, bool isDependencies = true)
		{
			return Loader.IsAlreadyDownloaded (assetBundleName, isDependencies);
		}

		/// <summary>
		/// リトライ可能かどうかの問い合わせ(処理は上書きして書き換える、必ず一つは応答したほうがいい)
		/// </summary>
		/// <param name="exception">Exception.</param>
		/// <param name="retryEvent">Retry event.</param>
		/// <param name="errorEvent">Error event.</param>
		/// <param name="ignoreEvent">Ignore event.</param>
		/// <param name="customRetryHandlingEvent">Custom retry handling event.</param>
		public static void RetryHandling(AssetBundleException exception, Action retryEvent, Action errorEvent, Action ignoreEvent, RetryHandlingDelegate customRetryHandlingEvent)
		{
			// A per-call handler takes precedence over the global RetryHandlingEvent; with
			// neither, errorEvent runs at once and no retry happens.
			var retryHandlingEvent = customRetryHandlingEvent ?? RetryHandlingEvent;
			if (null != retryHandlingEvent) {
				// 再試行しますかダイアログなどを表示しなんらかの操作を委譲する
				retryHandlingEvent(exception, retryEvent, errorEvent, ignoreEvent);
			} else {
				// ダイアログを出すなどのハンドリングがない場合は普通にエラーを返す
				errorEvent();
			}
		}
		
		/// <summary>
		/// 使っているリソースを解放する
		/// </summary>
		public static void Release()
		{
			// Clearing loader makes the next access to Loader build a fresh instance using the
			// LoadType current at that time.
			if (null != loader) {
				loader.Release();
				// 次回起動のために破棄
				loader = null;
			}

			IsInitialized = false;
		}

		/// <summary>
		/// アクティブにするvariantを設定する
		/// </summary>
		/// <param name="variant">Variant.</param>
		public static void SetVariant(string variant)
		{
		}

		/// <summary>
		/// 指定したアセットバンドルの依存するアセットバンドルを返す
		/// </summary>
		/// <param name="mainAssetBundleName">Main asset bundle name.</param>
		public static string[] GetDependenciesBundleName(string mainAssetBundleName)
		{
			// Reads the field rather than Loader, so calling this before any other member has
			// created the loader throws.
			return loader.GetDependenciesBundleName(mainAssetBundleName);
		}
		
		public static Hash128 GetAssetBundleHash(string assetBundleName)
		{
			// Needs a loader that already exists and has its AssetBundleManifest set, which
			// requires an earlier access to Loader.
			return loader.AssetBundleManifest.GetAssetBundleHash(assetBundleName);
		}
	}
}
