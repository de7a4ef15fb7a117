using UnityEngine;

namespace VELBEVEX.AssetBundle
{
	/// <summary>
	/// アセットバンドルの読み込み設定(Resources/AssetBundleConfig)
	/// </summary>
	public class AssetBundleConfig : ScriptableObject
	{
		private const string ConfigName = "AssetBundleConfig";
		private static AssetBundleConfig instance;

		/// <summary>読み込み方法 (Network: リソースサーバー, StreamingAssets: 端末内, ResourcesLoad: Resources)</summary>
		[SerializeField]
		private LoadType loadType = LoadType.Network;

		/// <summary>進捗が止まってからタイムアウトとするまでの秒数</summary>
		[SerializeField]
		private float timeOutSeconds = 30f;

		/// <summary>バンドル名の末尾に"_ハッシュ"が付いているか</summary>
		[SerializeField]
		private bool isAppendHashName = true;

		/// <summary>マニフェストバンドルのファイル名に付ける拡張子</summary>
		[SerializeField]
		private string filenameExtension = "";

		private static AssetBundleConfig Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Resources.Load<AssetBundleConfig>(ConfigName);
				}
				return instance;
			}
		}

		public static LoadType LoadType { get { return Instance.loadType; } }

		public static float TimeOutSeconds { get { return Instance.timeOutSeconds; } }

		/// <summary>
		/// When true, the manifest's names end in "_hash" and callers name bundles without it:
		/// AssetLoaderBase.hashDict maps one to the other.
		/// </summary>
		public static bool IsAppendHashName { get { return Instance.isAppendHashName; } }

		public static string FilenameExtension { get { return Instance.filenameExtension; } }
	}
}
