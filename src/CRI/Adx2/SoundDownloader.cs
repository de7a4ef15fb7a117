/*
 * Downloads sound packages into CriWare.installTargetPath through a queue that this component's
 * Update loop drives. InitRequest queues the sound list itself. When the list arrives, InitLoad
 * parses it into m_soundSet and reconciles SoundDownloadSaveData against it. Request then queues
 * each sheet whose local file is missing or out of date. Update starts waiting items as
 * coroutines, up to downloadLimitNum at a time, and watches their progress for stalls. Each
 * finished download goes through InstallEndEvent, which records the sheet in the save data, binds
 * it through loader when asked, and reports the result through RequestEnd.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using CRI.Adx2;
using VELBEVEX.Network;
using VELBEVEX.AssetBundle;

namespace CRI.Adx2
{
  public class SoundDownloader : MonoBehaviour
  {
    public enum ErrorStatus
    {
      None,
      Download,
      Bind,
      MultiBinding
    }

    public enum QueStatus
    {
      Waiting,
      Downloading,
    }

    /// <summary>
    /// One queued download. FilePath is the server-relative path without extension, and SheetName
    /// is null for the sound list. BindFlag makes InstallEndEvent bind the sheet after a successful
    /// download.
    /// </summary>
    public class QueListItem
    {
      public QueListItem(string filePath, string sheetName, Action<ErrorStatus> endEvent, bool bindFlag)
      {
        this.FilePath = filePath;
        this.SheetName = sheetName;
        this.EndEvent = endEvent;
        this.BindFlag = bindFlag;
        this.Status = QueStatus.Waiting;
      }

      public string FilePath { get; set; }
      public string SheetName { get; set; }
      public bool BindFlag { get; set; }
      public QueStatus Status { get; set; }
      public Action<ErrorStatus> EndEvent { get; set; }
    }

    [SerializeField]
    protected CriWareInitializer initializer;
    [SerializeField]
    protected SoundLoader loader;
    [SerializeField]
    protected SoundSet m_soundSet;
    private string soundListPath = "Sound/soundlist";
    protected UnityWebRequest unityInstaller;
    /// <summary>
    /// Seconds the download progress has stayed unchanged; Update compares it with
    /// AssetBundleConfig.TimeOutSeconds.
    /// </summary>
    private float stopTime;

    /// <summary>
    /// Set by InitRequest, called once by InitLoad and then cleared.
    /// </summary>
    private Action<ErrorStatus> initEndEvent;

    private ErrorStatus m_latestErrorStatus = ErrorStatus.None;

    const string kCpkFileFormat = "{0}.cpk";
    const string kAcfFileFormat = "{0}.acf";
    const string kAcbFileFormat = "{0}.acb";
    const string kAwbFileFormat = "{0}.awb";

    const string kPrefsNameFormat = "cpk_{0}";

    /// <summary>
    /// An item stays here from Request until InstallEndEvent removes it, or until a failure clears
    /// the whole list.
    /// </summary>
    private List<QueListItem> queList = new List<QueListItem>();
    private QueListItem currentQueue;
    /// <summary>
    /// Number of items currently Downloading, recounted when a download starts or ends; Update
    /// compares it with downloadLimitNum.
    /// </summary>
    private int queCount = 0;
    /// <summary>
    /// Mirrors queList.Count, refreshed by Request and by every Update.
    /// </summary>
    private int remainCount = 0;
    private float downloadProgress = 0f;


    public ErrorStatus GetLatestErrorStatus()
    {
      return this.m_latestErrorStatus;
    }

    public void ResetStatus()
    {
      this.m_latestErrorStatus = ErrorStatus.None;
    }

    public string DownloadingSheetName
    {
      get
      {
        // Also null while the sound list itself downloads, since that item has no sheet name.
        return (currentQueue == null) ? null : currentQueue.SheetName;
      }
    }

    //DL残りカウント
    public int DownloadingCount
    {
      get
      {
        return remainCount;
      }
    }

    //DL中かどうか
    public bool IsDownloading
    {
      get
      {
        // True while any item is queued, whether it is waiting or downloading.
        return (0 < remainCount);
      }
    }

    //DL率
    public float DownloadingProgress
    {
      get
      {
        return downloadProgress;
      }
    }

    public bool IsReady { get; set; }

    private string settingUrl = string.Empty;
    /// <summary>
    /// Allows only one download at a time.
    /// </summary>
    private int downloadLimitNum = 1;
    private List<CriAtomCueSheet> cueSheetList = new List<CriAtomCueSheet>();

    //音源リクエスト
    public void Request(string sheetName, Action<ErrorStatus> endEvent = null, bool isBind = false)
    {
      // A sheet without a save-data entry completes at once with None and is never queued;
      // InitLoad creates an entry for every sheet in the list.
      SoundDownloadSaveData saveData = SoundDownloadSaveData.Load();
      SoundDataInfo info = saveData.Get(sheetName);

      // unity installer を破棄
      if (!IsDownloading)
      {
        // ダウンローダーが存在する場合は破棄する
        m_latestErrorStatus = ErrorStatus.None;
        // A leftover request is disposed and the last error cleared only when the queue is empty,
        // so a running download is never interrupted.
        if (unityInstaller != null)
        {
          unityInstaller.Dispose();
          unityInstaller = null;
        }
      }

      // ダウンロード済みの場合はスキップ
      if (info == null || (IsDownloaded(info.path) && IsLatest(info.sheetName)))
      {
        // The file is already current: without binding, success is reported directly; with
        // binding, the sheet is bound first.
        if (!isBind)
        {
          RequestEnd(ErrorStatus.None, endEvent);
        }
        else
        {
          // info is null here when the sheet has no save entry, so both a missing entry and an
          // entry without a sheet name are skipped.
          if (info != null && info.sheetName != null)
          {
            loader.Bind(sheetName);
          }

          RequestEnd(ErrorStatus.None, endEvent);
        }
        return;
      }


      // Nothing checks for duplicates, so requesting a sheet that is already queued adds it a
      // second time.
      QueListItem item = new QueListItem(info.path, info.sheetName, endEvent, isBind);
      queList.Add(item);

      // キューリストに追加
      remainCount = queList.Count;
    }

    //指定の音源があるか
    public bool IsDownloaded(string filePath)
    {
      var savePath = GetLocalSavePath(filePath);
      return File.Exists(savePath);
    }

    //指定の音源が最新かどうか
    public bool IsLatest(string sheetName)
    {
      // A sheet already in cueSheetList counts as latest without checking hashes. Otherwise a
      // sheet is latest only when its saved hash and size both equal the sound list's values. For
      // example, saved hash h with size 1000 against list entry h with size 1200 gives false.
      var cueSheet = cueSheetList.FirstOrDefault(l => l.name == sheetName);
      if (cueSheet != null)
      {
        return true;
      }

      var reqFileInfo = m_soundSet.soundList.First(s => s.name == sheetName);
      if (reqFileInfo == null || string.IsNullOrEmpty(reqFileInfo.hash))
      {
        return false;
      }
      Debug.Log("originHash = " + reqFileInfo.hash);
      var saveData = SoundDownloadSaveData.Load();
      var localHash = saveData.Get(sheetName);
      if (localHash == null)
      {
        return false;
      }
      var hashStr = localHash.hash;
      if (hashStr == reqFileInfo.hash && localHash.size == reqFileInfo.size)
      {
        Debug.Log("latest!");
        return true;
      }
      return false;
    }

    // 音源削除
    public void Delete(string sheetName)
    {
      // The save-data entry is removed only when the .cpk file existed; I/O errors are logged and
      // swallowed.
      var path = Path.Combine(CriWare.installTargetPath, string.Format(kCpkFileFormat, sheetName));
      try
      {
        if (File.Exists(path))
        {
          File.Delete(path);
          SoundDownloadSaveData saveData = SoundDownloadSaveData.Load();
          saveData.Remove(sheetName);
          saveData.Save();
        }
      }
      catch (Exception e)
      {
        Debug.Log(e.Message);
      }
    }

    public static void DeleteAllDownloadfiles()
    {
      // Removes both .cpk and .tmp files, then resets the save data to an empty record that is not
      // written until the next Save.
      var files = Directory.GetFiles(CriWare.installTargetPath);
      try
      {
        for (int i = 0; i < files.Length; i++)
        {
          if (files[i].EndsWith(".cpk") || files[i].EndsWith(".tmp"))
          {
            File.Delete(files[i]);
          }
        }
        SoundDownloadSaveData saveData = SoundDownloadSaveData.Load();
        saveData.Delete();
      }
      catch (Exception e)
      {
        Debug.Log(e.Message);
      }
    }

    private IEnumerator Download(QueListItem queItem)
    {
      // These steps run synchronously inside Update's StartCoroutine call, so Update's limit check
      // already sees the new queCount before it starts another item.
      queItem.Status = QueStatus.Downloading;
      queCount = queList.Count(que => que.Status == QueStatus.Downloading);
      currentQueue = queItem;

      // Without a server connection the file is fetched with WWW instead; that path sets no
      // unityInstaller, so Update's stall timeout does not apply to it.
      if (NetworkManager.Config.IsConnectServer == false)
      {
        StartCoroutine(DownloadStreamingAssetsInAndroid(queItem));
        yield break;
      }

      try
      {
        string savePath = GetLocalSavePath(queItem.FilePath);
        string urlPath = GetUrlPath(queItem.FilePath);
        urlPath = urlPath.Replace("Http", "http");

        // An old file is removed first so DownloadHandlerFile writes the new one from the start.
        if (File.Exists(savePath))
        {
          File.Delete(savePath);
        }

        // Reset so that stall detection in Update starts fresh for this request.
        downloadProgress = 0;
        stopTime = 0;

        unityInstaller = new UnityWebRequest(urlPath, UnityWebRequest.kHttpVerbGET);
        unityInstaller.downloadHandler = new DownloadHandlerFile(savePath);
      }
      catch (Exception e)
      {
        // A setup failure drops the whole queue, and only this item's end event is called, with
        // Download.
        DummyDownloadFailedException(e);
        Debug.Log(e.Message + " | " + (unityInstaller != null ? unityInstaller.error : null));

        queList.RemoveAll(que => que != null);
        queList.Clear();
        queCount = 0;

        if (unityInstaller != null)
        {
          unityInstaller.Dispose();
        }
        unityInstaller = null;

        RequestEnd(ErrorStatus.Download, queItem.EndEvent);
        yield break;
      }

      // Disposing the request also disposes the file handler, which closes the written file.
      unityInstaller.disposeDownloadHandlerOnDispose = true;

      yield return unityInstaller.SendWebRequest();

      // An empty error string counts as no error, the same as null.
      string error = null;
      if (!string.IsNullOrEmpty(unityInstaller.error))
      {
        error = unityInstaller.error;
      }

      unityInstaller.Dispose();
      unityInstaller = null;
      currentQueue = null;

      // A request aborted for stalling also arrives here, carrying a non-empty error.
      InstallEndEvent(queItem, error);
    }

    private void DummyDownloadFailedException(Exception e)
    {
    }

    /// <summary>
    /// A null SheetName marks the sound list: its end event, InitLoad, is called directly and
    /// leaves m_latestErrorStatus unchanged. Any other sheet is first recorded in the save data
    /// from its m_soundSet entry, flagged as existing and available, and saved before its end event
    /// runs.
    /// </summary>
    private void InstallEndEvent(QueListItem item, string error)
    {
      if (string.IsNullOrEmpty(error))
      {
        if (item.SheetName == null)
        {
          if (item.EndEvent != null)
          {
            item.EndEvent(ErrorStatus.None);
          }
        }
        else
        {
          try
          {
            // Failures here, such as a sheet missing from m_soundSet, are only logged, and the
            // download still reports success.
            var s = m_soundSet.soundList.First(s2 => s2.name == item.SheetName);
            Debug.Log(s.hash);

            var saveData = SoundDownloadSaveData.Load();
            saveData.Set(s.name, s.path, s.hash, s.size, true, true);
            saveData.Save();
          }
          catch (Exception e)
          {
            Debug.Log(e.Message);
          }

          if (item.BindFlag)
          {
            // The bind name is the last path segment; for example, FilePath "Sound/x" binds "x".
            var index = item.FilePath.LastIndexOf('/');
            var sheetName = item.FilePath.Substring(index + 1);
            loader.Bind(sheetName);
            RequestEnd(ErrorStatus.None, item.EndEvent);
          }
          else
          {
            // Without binding the end event is called right away.
            RequestEnd(ErrorStatus.None, item.EndEvent);
          }
        }
      }
      else
      {
        // A failed download empties the queue without retrying, and only this item's end event is
        // called, with Download.
        queList.RemoveAll(que => que != null);
        queList.Clear();
        queCount = 0;

        RequestEnd(ErrorStatus.Download, item.EndEvent);
        return;
      }

      // Removal happens after the end event, so IsDownloading is still true while the callback
      // runs.
      queList.Remove(item);
      queCount = queList.Count(que => que.Status == QueStatus.Downloading);
    }

    private void RequestEnd(ErrorStatus status, Action<ErrorStatus> endEvent)
    {
      // The status is stored before the callback runs, so GetLatestErrorStatus already returns it
      // inside endEvent.
      this.m_latestErrorStatus = status;

      if (endEvent != null)
      {
        endEvent(this.m_latestErrorStatus);
      }
    }

    /// <summary>
    /// Example: "Sound/soundlist" becomes settingUrl combined with "Sound/soundlist.cpk".
    /// </summary>
    private string GetUrlPath(string assetPath)
    {
      //サーバーから取得するパスを返す
      var name = $"{string.Format(kCpkFileFormat, assetPath)}";
      Debug.Log(settingUrl + name);
      return Path.Combine(settingUrl, name);
    }

    /// <summary>
    /// Only the last path segment is kept, so "Sound/soundlist" is saved as soundlist.cpk, and two
    /// paths that end in the same name share one file.
    /// </summary>
    private string GetLocalSavePath(string assetPath)
    {
      //端末に保存するときのパスを返す
      string localFileName = assetPath.Split('/').Last();
      var name = $"{string.Format(kCpkFileFormat, localFileName)}";
      Debug.Log(Path.Combine(CriWare.installTargetPath, name));
      return Path.Combine(CriWare.installTargetPath, name);
    }

    private CriAtomSource[] GetAtomSrcList(string sheetName)
    {
      return null;
    }

    /// <summary>
    /// True when no source is given or when none of them is playing or preparing.
    /// </summary>
    private bool CheckCanRelease(CriAtomSource[] srcList)
    {
      if (srcList == null || srcList.Length == 0)
      {
        return true;
      }
      return srcList.Count(src => src.status == CriAtomSource.Status.Playing || src.status == CriAtomSource.Status.Prep) == 0;
    }


    /// <summary>
    /// Coroutines are stopped first so that a running Download does not use the request disposed
    /// below.
    /// </summary>
    void OnDestroy()
    {
      StopAllCoroutines();

      for (int i = 0; i < cueSheetList.Count; i++)
      {
        if (cueSheetList[i].acb != null)
        {
          cueSheetList[i].acb.Dispose();
        }
        cueSheetList[i] = null;
      }

      cueSheetList.Clear();

      if (unityInstaller != null)
      {
        unityInstaller.Dispose();
        unityInstaller = null;
      }
    }

    /// <summary>
    /// MD5ハッシュ値取得（ファイル版）
    /// </summary>
    /// <param name="filePath">ファイルパス</param>
    /// <returns>ハッシュ値</returns>
    public static string GetMD5(string filePath)
    {
      using (var md5 = MD5.Create())
      {
        using (var stream = File.OpenRead(filePath))
        {
          return BytetoString(md5.ComputeHash(stream));
        }
      }
    }

    /// <summary>
    /// Lowercase hex with two digits per byte, so a 16-byte MD5 digest gives 32 characters.
    /// </summary>
    private static string BytetoString(byte[] bytes)
    {
      StringBuilder resultDigest = new StringBuilder();
      int i;
      for (i = 0; i < bytes.Length; i++)
      {
        resultDigest.Append(bytes[i].ToString("x2"));
      }
      return resultDigest.ToString();
    }

    //文字列のSHA256値を取得
    private string SHA256(string filePath)
    {
      byte[] fileBy = Encoding.UTF8.GetBytes(filePath);
      return SHA256(fileBy);
    }

    /// <summary>
    /// Computes HMAC-SHA256 over the bytes and formats it as lowercase hex, padding each byte to
    /// two digits; for example, 0x0A becomes "0a" rather than "a". Any hashing failure is rethrown
    /// as NetworkException with CreateHash.
    /// </summary>
    private string SHA256(byte[] bytes)
    {
      byte[] saltValue = Encoding.UTF8.GetBytes(string.Empty);
      byte[] data = bytes;
      byte[] result_binary = null;

      try
      {
        HMACSHA256 hMACSHA256 = new HMACSHA256(saltValue);
        result_binary = hMACSHA256.ComputeHash(data);
        hMACSHA256.Clear();
      }
      catch
      {
        throw new NetworkException(ClientErrorType.CreateHash);
      }

      StringBuilder resultString = new StringBuilder();
      foreach (byte binary in result_binary)
      {
        resultString.Append(Convert.ToString(binary, 16).PadLeft(2, '0'));
      }

      return resultString.ToString();
    }

    IEnumerator DownloadStreamingAssetsInAndroid(QueListItem queItem)
    {
      string localUrl = GetUrlPath(queItem.FilePath);
      WWW www = new WWW(localUrl);
      // Polls once per frame until WWW finishes.
      while (!www.isDone)
      {
        yield return null;
      }


      // Write failures are swallowed, so InstallEndEvent reports success whenever the fetch itself
      // succeeded.
      if (www.error == null)
      {
        try
        {
          using (BinaryWriter br = new BinaryWriter(File.Open(GetLocalSavePath(queItem.FilePath), FileMode.Create)))
          {
            br.Write(www.bytes);
          }
        }
        catch
        {
        }
      }
      InstallEndEvent(queItem, www.error);
    }

    void Log(string str)
    {
      Debug.Log($"<color=maroon>{str}</color>");
    }

    #region soundlist

    /// <summary>
    /// Deleting the old list first means InitLoad can only read a list that this download wrote.
    /// The queued item has a null sheet name and InitLoad as its end event.
    /// </summary>
    public void InitRequest(Action<ErrorStatus> endEvent = null)
    {
      // create list
      settingUrl = VELBEVEX.AssetBundle.AssetBundleUtil.ResourceServerAddress;

      if (File.Exists(GetLocalSavePath(soundListPath)))
      {
        Debug.Log("soundlist delete");
        File.Delete(GetLocalSavePath(soundListPath));
      }
      initEndEvent = endEvent;
      QueListItem item = new QueListItem(soundListPath, null, InitLoad, false);
      queList.Add(item);
    }

    public void InitLoad(ErrorStatus status)
    {
      string jsonStr = null;
      try
      {
        // A missing list file is caught below, so initEndEvent is still called.
        jsonStr = File.ReadAllText(GetLocalSavePath(soundListPath));
        // An exception anywhere below stops the reconciliation at that point, and initEndEvent is
        // still called with the download status.
        var jsonDict = MiniJSON_IAB.Json.Deserialize(jsonStr) as Dictionary<string, object>;
        if (jsonDict != null)
        {
          if (m_soundSet != null)
          {
            m_soundSet = null;
          }
          m_soundSet = ScriptableObject.CreateInstance<SoundSet>();
          m_soundSet.version = (string)jsonDict["version"];
          var dataList = new List<SoundData>();
          var jsonList = (List<object>)jsonDict["soundList"];
          var saveData = SoundDownloadSaveData.Load();
          foreach (Dictionary<string, object> j in jsonList)
          {
            var s = new SoundData();
            s.name = (string)j["name"];
            s.path = (string)j["path"];
            // The size must arrive as a JSON integer so that it reads as long; any other numeric
            // type makes this cast throw.
            s.size = (long)j["size"];
            s.hash = (string)j["hash"];
            dataList.Add(s);
            // An entry stays existing and available only when its saved hash matches the list and
            // the local file has exactly the listed size. Every other case resets it to an empty
            // hash, size 0 and both flags false, so later checks treat it as needing a download.
            // These changes are made in memory only; InitLoad never calls Save.
            if (saveData.Check(s.name, null) == true)
            {
              if (saveData.Check(s.name, s.hash) == true)
              {
                // The local file is looked up by sheet name through GetLocalSavePath.
                if (File.Exists(GetLocalSavePath(s.name)) == true)
                {
                  FileInfo fileinfo = new FileInfo(GetLocalSavePath(s.name));
                  if (fileinfo != null && fileinfo.Length == s.size)
                  {
                    saveData.Set(s.name, s.path, s.hash, s.size, true, true);
                  }
                  else // broken
                  {
                    saveData.Set(s.name, s.path, string.Empty, 0, false, false);
                  }
                }
                else
                {
                  saveData.Set(s.name, s.path, string.Empty, 0, false, false);
                }
              }
              else
              {
                // different version
                saveData.Set(s.name, s.path, string.Empty, 0, false, false);
              }
            }
            else
            {
              saveData.Set(s.name, s.path, string.Empty, 0, false, false);
            }
          }
          m_soundSet.soundList = dataList.ToArray();
        }
      }
      catch (System.Exception e)
      {
        Debug.Log(e.Message);
      }

      if (initEndEvent != null)
      {
        initEndEvent(status);
        initEndEvent = null;
      }
    }

    public string GetDownloadPath(string sheetName)
    {
      var soundData = m_soundSet.soundList.First(s => s.name.Equals(sheetName));
      if (soundData == null)
      {
        return null;
      }
      return soundData.path;
    }

    /// <summary>
    /// With all, returns every sheet in the save data; otherwise returns only the sheets whose
    /// available flag is false.
    /// </summary>
    public string[] GetDownloadList(bool all = false)
    {
      string[] ret = null;
      SoundDownloadSaveData saveData = SoundDownloadSaveData.Load();
      if (all == true)
      {
        Debug.Log("GetDownloadList ALL!");
        List<string> errorlist = new List<string>();
        foreach (var a in saveData.GetList())
        {
          errorlist.Add(a.sheetName);
        }
        ret = errorlist.ToArray();
      }
      else
      {
        List<string> errorlist = new List<string>();
        foreach (var a in saveData.GetList())
        {
          if (a.available == false)
          {
            errorlist.Add(a.sheetName);
          }
        }
        ret = errorlist.ToArray();
      }
      return ret;
    }

    /// <summary>
    /// Names with no save-data entry also count as needing a download; a null or empty input gives
    /// an empty array.
    /// </summary>
    public string[] GetDownloadList(string[] sheetList)
    {
      string[] ret = new string[0];
      if (sheetList == null || sheetList.Length == 0)
      {
        return ret;
      }

      List<string> errorlist = new List<string>();
      SoundDownloadSaveData saveData = SoundDownloadSaveData.Load();
      SoundDataInfo wk = null;
      foreach (var soundData in sheetList)
      {
        wk = saveData.Get(soundData);
        if (wk == null || wk.available == false)
        {
          errorlist.Add(soundData);
        }
      }

      ret = errorlist.ToArray();


      Debug.Log("GetDownloadList notfound only (" + ret.Count() + ")");
      return ret;
    }

    /// <summary>
    /// Returns 0 when the sound list is not loaded yet or the name is not in it.
    /// </summary>
    public long GetDownloadSize(string sheetName)
    {
      if (m_soundSet == null)
      {
        return 0;
      }

      var soundData = m_soundSet.soundList.FirstOrDefault(s => s.name.Equals(sheetName));
      if (soundData == null)
      {
        return 0;
      }
      return soundData.size;
    }

    /// <summary>
    /// Sums over m_soundSet, so a name repeated in sheetNames counts once and names not in the list
    /// add nothing. For example, with sizes a=100 and b=50, the input {a, a, c} gives 100.
    /// </summary>
    public long GetDownloadSize(string[] sheetNames)
    {
      long ret = 0;
      foreach (var soundData in m_soundSet.soundList)
      {
        if (sheetNames.Contains(soundData.name) == true)
        {
          ret += soundData.size;
        }
      }
      return ret;
    }

    /// <summary>
    /// Without all, counts the sheets that have no entry or whose saved hash differs from the list;
    /// after InitLoad this includes every entry whose hash was cleared.
    /// </summary>
    public long GetDownloadSizeAll(bool all = false)
    {
      long ret = 0;
      if (all == true)
      {
        foreach (var soundData in m_soundSet.soundList)
        {
          ret += soundData.size;
        }
      }
      else
      {
        SoundDownloadSaveData saveData = SoundDownloadSaveData.Load();
        foreach (var soundData in m_soundSet.soundList)
        {
          if (saveData.Check(soundData.name, soundData.hash) == false)
          {
            ret += soundData.size;
          }
        }
      }
      return ret;

    }

    #endregion
    #region common



    private void Awake()
    {
    }

    /// <summary>
    /// Waits frame by frame for SoundManager before setting IsReady.
    /// </summary>
    private IEnumerator Start()
    {
      // start process after CriWare initialize is done
      while (!SoundManager.IsInitialized)
      {
        yield return null;
      }

      IsReady = true;

      // With a server connection, settingUrl becomes the API base plus "resource/" with
      // backslashes turned into slashes; InitRequest later overwrites it.
      if (NetworkManager.Config.IsConnectServer == true)
      {
        settingUrl = $"{NetworkManager.BaseApiUrl}resource/";
        settingUrl = settingUrl.Replace('\\', '/');
        settingUrl = settingUrl.Replace("Http", "http");
      }
      Debug.Log("start process end");
    }

    private void Update()
    {
      // Progress reads 0 whenever the queue is empty.
      remainCount = queList.Count;
      if (remainCount == 0)
      {
        downloadProgress = 0;
      }

      // 制限数以下かつ、積んでいるリクエストがあればダウンロード処理
      if ((0 < queList.Count) && (queCount < downloadLimitNum))
      {
        // Starts waiting items in list order; each Download updates queCount synchronously, so the
        // loop stops once the limit is reached.
        foreach (var queItem in queList)
        {
          // 待機中ならダウンロード実行
          if (queItem.Status == QueStatus.Waiting)
          {
            StartCoroutine(Download(queItem));

            if (downloadLimitNum <= queCount)
            {
              break;
            }
          }
        }
      }

      if (unityInstaller != null)
      {
        // Progress unchanged since the previous frame adds to stopTime. For example, with a
        // 30-second timeout, progress stuck at 0.4 for just over 30 seconds aborts the request,
        // and Download then reports it as a failure.
        if (downloadProgress == unityInstaller.downloadProgress)
        {
          stopTime += Time.deltaTime;
          if (AssetBundleConfig.TimeOutSeconds < stopTime)
          {
            unityInstaller.Abort();
          }
        }
        else
        {
          downloadProgress = unityInstaller.downloadProgress;
          stopTime = 0;
        }

        // While the request or its handler is still running, progress is refreshed unless it has
        // been stalled for a second or more.
        if (!unityInstaller.isDone || !unityInstaller.downloadHandler.isDone)
        {
          if (stopTime < 1.0f)
          {
            downloadProgress = unityInstaller.downloadProgress;
          }
        }
      }
    }

    #endregion
  }
}
