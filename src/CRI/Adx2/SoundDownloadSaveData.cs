/*
 * Keeps a record for each sound sheet: its path, size and hash, and flags for whether its file
 * exists and is available. The record is stored in one encrypted file under the persistent data
 * path. Load returns a single cached instance. On first use it reads and decrypts the file, or it
 * creates and saves an empty record when the file is missing or unreadable. Callers change entries
 * with Set, SetStatus or Remove and must call Save to write them. The file is the Base64 of the IV
 * followed by the ciphertext of the JSON, keyed with the first BlockByteSize characters of the
 * configured hash key.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using VELBEVEX;

namespace CRI.Adx2
{
  [Serializable]
  public class SoundDataInfo
  {
    public string sheetName;  // このファイルが再生できるようになる音源シート名
    public string path;       // ex) Sound/80.cpk
    public long size;         // 単純に容量チェック
    public string hash;       // サウンドリストから生成されたハッシュ
    public bool exist;        // ファイルの存在の有無(サイズのみチェック)
    public bool available;    // 利用状況(サイズチェック等もすべて)
  }

  public class SoundDownloadSaveData
  {
    /// <summary>
    /// Process-wide cache that Load fills and Delete replaces; every later Load returns it without
    /// reading the file again.
    /// </summary>
    static SoundDownloadSaveData saveData = null;
    /// <summary>
    /// Working list that JsonUtility does not serialize; Save copies it into array, and Load
    /// appends array back into it.
    /// </summary>
    List<SoundDataInfo> soundDataList = new List<SoundDataInfo>();

    const int BlockByteSize = 16;

    [SerializeField]
    SoundDataInfo[] array;

    const string fileName = "slsd";

    public List<SoundDataInfo> GetList()
    {
      return soundDataList;
    }

    public SoundDataInfo Get(string sheetName)
    {
      var index = soundDataList.FindIndex(item => item.sheetName.Equals(sheetName));
      if (index == -1)
      {
        return null;
      }
      return soundDataList[index];
    }

    /// <summary>
    /// Updates the entry with this sheet name in place or appends a new one, so each sheet name
    /// keeps at most one entry; both flags become false unless passed.
    /// </summary>
    public void Set(string sheetName, string path, string hash, long size, bool exist = false, bool available = false)
    {
      var data = Get(sheetName);
      if (data == null)
      {
        data = new SoundDataInfo();
        soundDataList.Add(data);
      }
      data.sheetName = sheetName;
      data.path = path;
      data.hash = hash;
      data.size = size;
      data.exist = exist;
      data.available = available;
    }

    /// <summary>
    /// Expects an entry for sheetName to exist already, since Get returns null when none does.
    /// </summary>
    public void SetStatus(string sheetName, bool exist, bool available)
    {
      var data = Get(sheetName);
      data.exist = exist;
      data.available = available;
    }

    public void Remove(string sheetName)
    {
      var index = soundDataList.FindIndex(item => item.sheetName.Equals(sheetName));
      if (index == -1)
      { // not found
        return;
      }

      soundDataList.RemoveAt(index);
    }

    /// <summary>
    /// Example: with a stored hash "h1", Check(name) and Check(name, "h1") return true, Check(name,
    /// "h2") returns false, and an unknown name returns false.
    /// </summary>
    public bool Check(string sheetName, string hash = null)
    {
      var data = Get(sheetName);
      if (data == null)
      {
        return false;
      }
      if (hash == null)
      {
        return true;
      }
      if (!data.hash.Equals(hash))
      {
        return false;
      }
      return true;
    }

    public static SoundDownloadSaveData Load()
    {
      if (saveData != null)
      {
        return saveData;
      }

      string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);
      if (File.Exists(path))
      {
        string base64Text = System.IO.File.ReadAllText(path);
        try
        {
          byte[] encryptedData = System.Convert.FromBase64String(base64Text);
          // 暗号化データの先頭BlockByteSizeだけiv値
          byte[] iv = new byte[BlockByteSize];
          // Everything after the IV is ciphertext; a file shorter than BlockByteSize makes this
          // length negative, and that exception lands in the catch below.
          byte[] data = new byte[encryptedData.Length - BlockByteSize];
          Array.Copy(encryptedData, iv, BlockByteSize);
          Array.Copy(encryptedData, BlockByteSize, data, 0, data.Length);
          byte[] decryptedData = Encrypter.Decrypt(data, BasicConfig.Instance.EncryptHashKey.Substring(0, BlockByteSize), iv);
          string json = Encoding.UTF8.GetString(decryptedData);

          saveData = JsonUtility.FromJson<SoundDownloadSaveData>(json);
          saveData.soundDataList.AddRange(saveData.array);
        }
        catch (Exception e)
        {
          // Any decode, decrypt or parse failure replaces the stored record with an empty one and
          // overwrites the file.
          Debug.LogErrorFormat("Load Error: {0}: {1}", typeof(SoundDownloadSaveData), e);
          saveData = new SoundDownloadSaveData();
          saveData.Save();
        }
      }
      else
      {
        saveData = new SoundDownloadSaveData();
        saveData.Save();
      }
      return saveData;
    }

    public void Save()
    {
      string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);

      // Copied first because JsonUtility.ToJson writes only array.
      array = soundDataList.ToArray();
      Debug.Log(JsonUtility.ToJson(this));
      try
      {
        // ivを作成
        var iv = Encrypter.GetIV(128);
        // 文字列をByte型配列に変換
        byte[] data = Encoding.UTF8.GetBytes(JsonUtility.ToJson(this));
        // Load splits off the first BlockByteSize bytes as the IV, so the IV prepended here must
        // be exactly that long for the file to read back.
        byte[] encryptedData = Encrypter.Encrypt(data, BasicConfig.Instance.EncryptHashKey.Substring(0, BlockByteSize), iv);

        //暗号化後のデータの先頭にivを追加
        byte[] tmpList = iv.Concat(encryptedData).ToArray();
        string base64Text = System.Convert.ToBase64String(tmpList);
        System.IO.File.WriteAllText(path, base64Text);
      }
      catch (Exception e)
      {
        Debug.LogErrorFormat("Save Error: {0}: {1}", typeof(SoundDownloadSaveData), e);
      }
    }

    public void Delete()
    {
      string path = System.IO.Path.Combine(Application.persistentDataPath, fileName);
      if (File.Exists(path))
      {
        File.Delete(path);
      }
      // Resets the cache without writing, so the next Load returns this empty record, and no file
      // exists until Save runs.
      saveData = new SoundDownloadSaveData();
    }

    public string GetHash(string sheetName)
    {
      var data = Get(sheetName);
      if (data == null)
      {
        return null;
      }
      return data.hash;
    }

    public void UpdateWithSoundlist(string json)
    {
    }
  }
}
