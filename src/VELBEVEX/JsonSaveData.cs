/*
 * Persists an object in PlayerPrefs as Base64 text of a random 16-byte IV followed by the
 * encrypted UTF-8 JSON, under a key that is the Base64 of T's type name. The cipher key is the
 * first 16 characters of BasicConfig.Instance.EncryptHashKey. Load parses into T while Save writes
 * the saving instance, so T is expected to be that subclass itself.
 */
using System.Linq;
using System.Text;
using UnityEngine;

namespace VELBEVEX
{
	public class JsonSaveData<T> where T : new()
	{
		private const int BlockByteSize=16;
		public static bool IsExist{get{return PlayerPrefs.HasKey(SaveDataKey);}}
		protected static string SaveDataKey{get{return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(typeof(T).ToString()));}}

		public static T Load()
		{
			T data;
			string json = PlayerPrefs.GetString(SaveDataKey,null);
			if(!string.IsNullOrEmpty(json))
			{
				try
				{
					byte[] decodedBytes = System.Convert.FromBase64String(json);
					byte[] iv=new byte[BlockByteSize];
					// A stored blob shorter than 16 bytes makes this length negative and throws,
					// landing in the catch below.
					byte[] jsonBytes = new byte[decodedBytes.Length - BlockByteSize];
					System.Array.Copy(decodedBytes, iv, BlockByteSize);
					System.Array.Copy(decodedBytes, BlockByteSize, jsonBytes, 0, jsonBytes.Length);
					byte[] decryptedBytes = Encrypter.Decrypt(jsonBytes, BasicConfig.Instance.EncryptHashKey.Substring(0,BlockByteSize),iv,128);
					string decryptJson = System.Text.Encoding.UTF8.GetString(decryptedBytes);
					data = JsonUtility.FromJson<T>(decryptJson);
				}
				catch (System.Exception e)
				{
					Debug.LogErrorFormat("Load Error: {0}: {1}",typeof(T),e);
					// Undecodable or undecryptable data is deleted so the next Load starts fresh
					// instead of failing again.
					PlayerPrefs.DeleteKey(SaveDataKey);
					data = new T();//エラーしてしまった場合は新しく初期生成
				}
			}else{
				data = new T();//データ無ければ新しく初期データで生成
			}

			return data;
		}

		public void Save()
		{
			try
			{
				byte[] iv=Encrypter.GetIV(128);
				byte[] jsonBytes = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(this));
				byte[] encryptedBytes = Encrypter.Encrypt(jsonBytes,BasicConfig.Instance.EncryptHashKey.Substring(0,BlockByteSize),iv,128);
				var bytes = iv.Concat(encryptedBytes).ToArray();
				// Base64エンコードされた文字列として取得される。
				var encodedJson = System.Convert.ToBase64String(bytes);
				PlayerPrefs.SetString(SaveDataKey, encodedJson);
			}
			catch (System.Exception e)
			{
				Debug.LogErrorFormat("Save Error: {0}: {1}",typeof(T),e);
			}
			// Runs even after a failed save, flushing whatever PlayerPrefs already holds.
			PlayerPrefs.Save();
		}

		public void Delete()
		{
			PlayerPrefs.DeleteKey(SaveDataKey);
			PlayerPrefs.Save();
		}
	}
}
