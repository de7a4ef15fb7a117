/*
 * Makes ADX2 cue sheets available to CriAtom. For each sheet it binds a CPK file from the install
 * path through a CriFsBinder, then registers the sheet's ACB and AWB. Sheets named in PRELOAD_DATA
 * skip binding and are registered with a null binder. The Bind coroutines queue behind each other
 * through m_isLoading, and ExecBind queues through isBinding. m_bindDict maps each bound sheet to
 * its bind id so that UnBind and AllUnBind can release it, and OnDestroy releases all of them.
 * Awake must run before binding because it creates the dictionary and the binder.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;


namespace CRI.Adx2
{
	public class SoundLoader : MonoBehaviour
	{

		/// Cpkファイルのファイル名フォーマット
		private const string kCpkFileFormat = "{0}.cpk";
		/// Acbファイルのファイル名フォーマット
		private const string kAcbFileFormat = "{0}.acb";
		/// Awbファイルのファイル名フォーマット
		private const string kAwbFileFormat = "{0}.awb";
		/// 音声再生データプレファレンスのlocationキーのフォーマット
		private const string kPrefsNameFormat = "cpk_{0}";

		/// シートバインダー
		private CriFsBinder m_binder;

		/// ロード数
		private int m_loadingCount;
		[SerializeField]
		protected CriWareInitializer initializer;

		private System.Action<ErrorStatus> m_loadDelegate;

		// ロード処理中かどうか
		private bool m_isLoading;

		private bool isBinding;

		/// <summary>
		/// These sheets are registered with a null binder, and IsDownloaded treats them as present
		/// without checking for a file.
		/// </summary>
		private string[] PRELOAD_DATA = {
			"BGM_PRELOAD",
			"SE_PRELOAD",
			"VOICE_PRELOAD",
		};

		/// <summary>
		/// Maps each sheet name to the bind id from BindCpk. ExecBind uses a key's presence to
		/// avoid binding the same sheet twice.
		/// </summary>
		private Dictionary<string, uint> m_bindDict
		{
			get; set;
		}
		#region Unity Function

		public bool IsReady
		{
			get; set;
		}

		/// <summary>
		/// Each Bind resets this to 0. It then counts sheets that are already loaded or were
		/// registered, plus each ExecBind that finishes, whether the bind succeeded or not.
		/// </summary>
		public int LoadingCount {
			get { return m_loadingCount; }
		}

		public bool IsLoading {
			get { return m_isLoading; }
		}

		private void Awake()
		{
			m_bindDict = new Dictionary<string, uint>();
			m_binder = new CriFsBinder();
		}

		private void Start()
		{
		}

		private void OnDestroy()
		{
			StopAllCoroutines();
			AllUnBind();
		}

		/// <summary>
		/// Binds a single sheet after any running Bind has finished. If the sheet is already
		/// loaded, or is a preload sheet that registers, it reports None. Otherwise it binds the
		/// sheet through ExecBind, optionally with the caller's binder, and reports the result.
		/// Unlike the array overload, it does not check the disk first.
		/// </summary>
		public IEnumerator Bind(string sheetName, System.Action startEvent = null, System.Action<ErrorStatus> endEvent = null,CriFsBinder originalBinder =null)
		{
			if (m_isLoading)
			{
				yield return new WaitWhile(() => m_isLoading);
			}

			m_isLoading = true;

			if (startEvent != null)
			{
				startEvent();
			}

			m_loadingCount = 0;

			List<string> bindingList = new List<string>();
			bindingList.Add(sheetName);

			for (int i = bindingList.Count - 1; 0 <= i; i--)
			{
				var sheet = bindingList[i];

				if (null != CriAtom.GetCueSheet(sheetName))
				{
					bindingList.Remove(sheet);
					m_loadingCount++;
					continue;
				}
				if (PRELOAD_DATA.Contains(sheet))
				{
					RegistSheet(sheet);
					// Waits until CriAtom no longer reports loading before checking the sheet
					// again.
					yield return new WaitWhile(CriAtom.CueSheetsAreLoading);
				}
				if (null != CriAtom.GetCueSheet(sheet))
				{
					bindingList.Remove(sheet);
					m_loadingCount++;
				}
			}
			if (bindingList.Count == 0)
			{
				if (null != endEvent)
				{
					endEvent(ErrorStatus.None);
				}
				m_isLoading = false;
				yield break;
			}
			ErrorStatus status = ErrorStatus.None;
			if (0 < bindingList.Count)
			{
				 // The lambda writes into status only when the bind fails, so status stays None
				 // after a successful bind or a skipped duplicate.
				 yield return ExecBind(bindingList[0], error => status = error, originalBinder);
			}

			bindingList.Clear();

			// The flag is cleared before endEvent runs, so the callback can start another Bind
			// straight away.
			m_isLoading = false;

			if (endEvent != null)
			{
				endEvent(status);
			}
		}

		/// <summary>
		/// The array form of Bind. Sheets that are already loaded, or preload sheets that register,
		/// are counted. Sheets without a downloaded CPK are dropped. The rest are bound one after
		/// another through ExecBind.
		/// </summary>
		public IEnumerator Bind(string[] sheetList, System.Action startEvent = null, System.Action<ErrorStatus> endEvent = null, CriFsBinder originalBinder = null)
		{
			if (m_isLoading)
			{
				yield return new WaitWhile(() => m_isLoading);
			}

			m_isLoading = true;

			if (startEvent != null)
			{
				startEvent();
			}

			m_loadingCount = 0;

			List<string> bindingList = new List<string>();
			bindingList.AddRange(sheetList);

			// Walks from the end, so removing the current sheet leaves the indices still to visit
			// unchanged.
			for (int i = bindingList.Count - 1; 0 <= i; i--)
			{
				var sheet = bindingList[i];

				if (null != CriAtom.GetCueSheet(sheet))
				{
					bindingList.Remove(sheet);
					m_loadingCount++;
					continue;
				}
				if (PRELOAD_DATA.Contains(sheet))
				{
					RegistSheet(sheet);
					// Waits one frame before polling the loading state.
					yield return null;
					yield return new WaitWhile(CriAtom.CueSheetsAreLoading);
				}
				if (null != CriAtom.GetCueSheet(sheet))
				{
					bindingList.Remove(sheet);
					m_loadingCount++;
				}
			}
			if(bindingList.Count == 0)
			{
				if (null != endEvent)
				{
					endEvent(ErrorStatus.None);
					m_isLoading = false;
					yield break;
				}
			}
			// Sheets without a CPK on disk are dropped without an error and are not counted in
			// LoadingCount.
			for (int i = bindingList.Count - 1; 0 <= i; i--)
			{
				if (!IsDownloaded(bindingList[i]))
				{
					bindingList.RemoveAt(i);
				}
			}
			if (0 < bindingList.Count)
			{
				// Sheets bind one at a time, last to first, and endEvent fires once after the last
				// one, with the error of any bind that failed.
				ErrorStatus status = ErrorStatus.None;
				for (int i = bindingList.Count - 1; i >= 0; i--)
				{
					string sheetName = bindingList[i];
					yield return ExecBind(sheetName, error => status = error);
					yield return null;
					// Adds at least one frame between binds and waits for any bind still holding
					// isBinding.
					yield return new WaitWhile(() => isBinding);

					bindingList.Remove(sheetName);

					if (bindingList.Count == 0)
					{
						m_isLoading = false;
						if (endEvent != null)
						{
							endEvent(status);
						}
					}
				}
			}
			else
			{
				// Reached when every remaining sheet was missing from disk; this still reports
				// None.
				m_isLoading = false;
				if (endEvent != null)
				{
					endEvent(ErrorStatus.None);
				}
			}
		}

		/// <summary>
		/// Binds one sheet's CPK after any other ExecBind has finished. A sheet already in
		/// m_bindDict returns at once, without counting it or calling endEvent. On success the bind
		/// id is recorded and the sheet registered. On failure the error is logged and endEvent
		/// receives Bind. In both cases LoadingCount is incremented after CriAtom stops loading.
		/// </summary>
		private IEnumerator ExecBind(string sheetName,System.Action<ErrorStatus> endEvent = null, CriFsBinder originalBinder = null)
		{
			if (isBinding)
			{
				yield return new WaitWhile(() => isBinding);
			}

			isBinding = true;

			//同じものをバインドしない

			if (m_bindDict.ContainsKey(sheetName))
			{
				isBinding = false;
				yield break;
			}

			// The CPK path comes from the sheet's download save record; originalBinder is used in
			// place of m_binder when it is given.
			CriFsBindRequest request = CriFsUtility.BindCpk(originalBinder ?? m_binder, GetLocalSavePath(sheetName));

			// WaitForDone runs on this MonoBehaviour, so the bind depends on this component
			// staying active.
			yield return request.WaitForDone(this);

			if (string.IsNullOrEmpty(request.error))
			{
				AddBindList(sheetName, request.bindId);
				RegistSheet(sheetName);
			}
			else
			{
				Log(request.error);
				if (endEvent != null)
				{
					endEvent(ErrorStatus.Bind);
				}
			}

			yield return new WaitWhile(CriAtom.CueSheetsAreLoading);
			m_loadingCount++;

			isBinding = false;
		}

		public void UnBind(string sheetName)
		{
			// The cue sheet is removed from CriAtom even when the sheet was never bound here, for
			// example a preload sheet.
			CriAtom.RemoveCueSheet(sheetName);
			if (m_bindDict.ContainsKey(sheetName))
			{
				CriFsBinder.Unbind(m_bindDict[sheetName]);
				m_bindDict.Remove(sheetName);
			}
		}

		public void AllUnBind()
		{
			// Copies the keys first, because UnBind removes entries and changing a Dictionary
			// while enumerating it throws.
			List<string> sheetNames = new List<string>(m_bindDict.Keys);
			foreach (string sheetName in sheetNames)
			{
				UnBind(sheetName);
			}
		}


		public CriFsBinder.Status BindStatus(string sheetName)
		{
			if (!m_bindDict.ContainsKey(sheetName))
			{
				// Sheets not bound through this loader, preload sheets included, report None.
				return CriFsBinder.Status.None;
			}
			return CriFsBinder.GetStatus(m_bindDict[sheetName]);
		}

		public void AddBindList(string fileName, uint bindId)
		{
			if (m_bindDict == null)
			{
				m_bindDict = new Dictionary<string, uint>();
			}

			// Dictionary.Add throws on a duplicate name; ExecBind checks the key first on its own
			// path.
			m_bindDict.Add(fileName, bindId);
		}

		public bool IsDownloaded(string sheetName)
		{
			if (PRELOAD_DATA.Contains(sheetName))
			{
				return true;
			}
			return File.Exists(GetLocalSavePath(sheetName));
		}

		public void RegistSheet(string sheetName)
		{
			// Each format has one placeholder, so the second argument is ignored: "BGM_PRELOAD"
			// becomes "BGM_PRELOAD.acb" and "BGM_PRELOAD.awb".
			string acbpath = string.Format(kAcbFileFormat, sheetName, sheetName);
			string awbpath = string.Format(kAwbFileFormat, sheetName, sheetName);
			CriFsBinder binder = m_binder;
			var cueSheet = CriAtom.GetCueSheet(sheetName);
			if(null != cueSheet)
			{
				return;
			}
			// Preload sheets load with a null binder, so they do not depend on any CPK bound here.
			if (PRELOAD_DATA.Contains(sheetName))
			{
				binder = null;
			}

			CriAtomCueSheet sheet = CriAtom.AddCueSheet(sheetName, acbpath, awbpath, binder);
			// A failed add is only logged; callers find out by checking CriAtom.GetCueSheet.
			if (sheet == null)
			{
				Debug.Log("AddCueSheet failed. " + sheetName);
			}
		}

		public void UpdateSheetList()
		{
		}

		private string GetLocalSavePath(string sheetName)
		{
			// The file name comes from the record's sheetName, so a record with sheetName "X"
			// resolves to installTargetPath/X.cpk.
			var info = SoundDownloadSaveData.Load().Get(sheetName);
			if(info == null)
			{
				return string.Empty;
			}
			return Path.Combine(CriWare.installTargetPath, string.Format(kCpkFileFormat, info.sheetName));
		}
		
		/// <summary>
		/// Calls to this method are removed unless UNITY_DEBUG is defined.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_DEBUG")]
		private void Log(string str, string color = "green")
		{
		}

		public enum ErrorStatus
		{
			None = 0,
			Download,
			Bind,
			MultiBinding,
		}
		#endregion
	}
}
