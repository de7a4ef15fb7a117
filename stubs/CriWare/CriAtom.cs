// Stand-in for the CRIWARE plugin's CriAtom (CRI ADX2 is not available here).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The registry of loaded cue sheets, kept by name. A sheet added with no binder is read from its
/// acb file under Application.streamingAssetsPath (or the path itself when it is rooted); with a
/// binder, from the cpk bound to it that has the acb's name (X.acb from X.cpk). A sheet whose file
/// is missing stays registered with a null acb, as the plugin leaves a sheet whose load failed.
/// The stand-in reads a sheet at once, so no sheet is ever still loading. The component's own list
/// (the sheets its inspector held, registered when it wakes) is the acb files shipped in
/// Application.streamingAssetsPath.
/// </summary>
public class CriAtom : MonoBehaviour
{
    private static readonly List<CriAtomCueSheet> sheets = new List<CriAtomCueSheet>();

    /// <summary>The first CriAtom awake; its destruction releases every sheet, as the library's end.</summary>
    private static CriAtom instance;

    /// <summary>The registered sheets, in the order they were added.</summary>
    public CriAtomCueSheet[] cueSheets
    {
        get { return sheets.ToArray(); }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            if (Directory.Exists(Application.streamingAssetsPath))
            {
                var files = Directory.GetFiles(Application.streamingAssetsPath, "*.acb");
                System.Array.Sort(files, System.StringComparer.Ordinal);
                foreach (var file in files)
                {
                    var name = Path.GetFileNameWithoutExtension(file);
                    AddCueSheet(name, name + ".acb", name + ".awb");
                }
            }
        }
    }

    private void OnDestroy()
    {
        if (instance != this)
        {
            return;
        }
        instance = null;
        foreach (var sheet in sheets.ToArray())
        {
            RemoveCueSheet(sheet.name);
        }
    }

    /// <summary>Registers a sheet; a name already registered gives the sheet it has.</summary>
    public static CriAtomCueSheet AddCueSheet(string name, string acbFile, string awbFile, CriFsBinder binder = null)
    {
        var existing = GetCueSheet(name);
        if (existing != null)
        {
            return existing;
        }
        var sheet = new CriAtomCueSheet { name = name, acbFile = acbFile, awbFile = awbFile };
        string path = null;
        if (binder == null)
        {
            if (!string.IsNullOrEmpty(acbFile))
            {
                path = Path.IsPathRooted(acbFile) ? acbFile : Path.Combine(Application.streamingAssetsPath, acbFile);
            }
        }
        else
        {
            path = binder.FindBoundFile(acbFile);
        }
        sheet.acb = CriAtomExAcb.LoadFile(path);
        if (sheet.acb == null)
        {
            Debug.LogWarning("CriAtom: cue sheet " + name + ": acb file not found (" + (path ?? acbFile) + ")");
        }
        sheets.Add(sheet);
        return sheet;
    }

    /// <summary>The registered sheet of that name, or null.</summary>
    public static CriAtomCueSheet GetCueSheet(string name)
    {
        return sheets.Find(s => s.name == name);
    }

    /// <summary>The cues of the registered sheet of that name, or null.</summary>
    public static CriAtomExAcb GetAcb(string cueSheetName)
    {
        var sheet = GetCueSheet(cueSheetName);
        return sheet == null ? null : sheet.acb;
    }

    /// <summary>Unregisters the sheet; its cues' playbacks end.</summary>
    public static void RemoveCueSheet(string name)
    {
        var sheet = GetCueSheet(name);
        if (sheet == null)
        {
            return;
        }
        sheets.Remove(sheet);
        if (sheet.acb != null)
        {
            sheet.acb.Dispose();
        }
    }

    /// <summary>Whether a sheet is still loading: never, since the stand-in reads sheets at once.</summary>
    public static bool CueSheetsAreLoading()
    {
        return false;
    }

    /// <summary>The loaded sheet holding the cue (the latest added first) and the cue's length.</summary>
    internal static CriAtomExAcb FindCue(string cueName, out long length)
    {
        length = 0;
        for (int i = sheets.Count - 1; 0 <= i; i--)
        {
            if (sheets[i].acb != null && sheets[i].acb.TryGetLength(cueName, out length))
            {
                return sheets[i].acb;
            }
        }
        return null;
    }
}
