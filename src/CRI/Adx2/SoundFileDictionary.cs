/*
 * Maps sheet names to download paths and turns them into install paths under
 * CriWare.installTargetPath, replacing every / and \ with _, so "Sound/a.cpk" installs as
 * "Sound_a.cpk". Add keeps the first path for a repeated name, Set replaces the whole map with a
 * copy, and unknown names give null.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CRI.Adx2
{
  /// <summary>
  /// acb_xxx.cpk というファイル名からインストール先のパスが取れるようにする.
  /// </summary>
  public class SoundFileDictionary
  {
    private Dictionary<string, string> m_sheetDict;

    public SoundFileDictionary()
    {
      m_sheetDict = new Dictionary<string, string>();
    }

    public void Set(Dictionary<string, string> dict)
    {
      m_sheetDict = new Dictionary<string, string>(dict);
    }

    public void Add(string sheetName, string sheetPath)
    {
      if (m_sheetDict.ContainsKey(sheetName) == false)
      {
        m_sheetDict.Add(sheetName, sheetPath);
      }
    }
    public string GetDownloadPath(string sheetName)
    {
      if (m_sheetDict.ContainsKey(sheetName) == false)
      {
        return null;
      }
      return m_sheetDict[sheetName];
    }

    public string GetInstallPath(string sheetName)
    {
      string ret = null;
      if (m_sheetDict.ContainsKey(sheetName) == false)
      {
        return ret;
      }
      ret = Path.Combine(CriWare.installTargetPath, m_sheetDict[sheetName].Replace("\\", "_").Replace("/", "_"));
      return ret;
    }

  }
}
