/*
 * Build settings asset read from Resources/BasicConfig and exposed read-only through a lazily
 * loaded static Instance. Values are set on the asset; this class only serves them.
 */
using UnityEngine;

namespace VELBEVEX
{
	/// <summary>
	/// ビルドごとの基本設定(Resources/BasicConfig)
	/// </summary>
	public class BasicConfig : ScriptableObject
	{
		/// <summary>
		/// Must match the asset's path under a Resources folder, or Instance stays null.
		/// </summary>
		private const string ConfigName = "BasicConfig";
		private static BasicConfig instance;

		/// <summary>保存データ暗号化のキー(先頭16文字を使う)</summary>
		[SerializeField]
		private string encryptHashKey = "";

		/// <summary>ローカルビルド(サーバーに送らずに動かす)か</summary>
		[SerializeField]
		private bool isLocalBuild = false;

		/// <summary>課金を有効にするか</summary>
		[SerializeField]
		private bool isPurchaseValid = true;

		/// <summary>端末のGPUごとの性能区分</summary>
		[SerializeField]
		private GpuData[] androidGpuList = new GpuData[0];

		public static BasicConfig Instance
		{
			get
			{
				// The asset loads on first access; if it is missing, Load returns null and every
				// later access tries again and returns null.
				if (instance == null)
				{
					instance = Resources.Load<BasicConfig>(ConfigName);
				}
				return instance;
			}
		}

		public string EncryptHashKey { get { return encryptHashKey; } }
		public bool IsLocalBuild { get { return isLocalBuild; } }
		public bool IsPurchaseValid { get { return isPurchaseValid; } }
		public GpuData[] AndroidGpuList { get { return androidGpuList; } }
	}
}
