// Stand-in for the CRIWARE plugin's CriFsBinder (CRI ADX2 is not available here).
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A set of bound cpk files that cue sheets are read from. Each bind has an id; a bind of a file
/// that exists is Complete at once, Unbind removes it.
/// </summary>
public class CriFsBinder : IDisposable
{
    /// <summary>State of a bind. The bound states (Analyze, Complete, Unmount) are 1 to 3.</summary>
    public enum Status
    {
        None,
        Analyze,
        Complete,
        Unmount,
        Removed,
        Invalid,
        Error,
    }

    private class Bind
    {
        public CriFsBinder binder;
        public string path;
    }

    private static readonly Dictionary<uint, Bind> binds = new Dictionary<uint, Bind>();
    private static uint lastBindId;

    /// <summary>Binds the file when it exists; 0 when it does not.</summary>
    internal static uint BindFile(CriFsBinder binder, string path)
    {
        if (binder == null || string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return 0;
        }
        var id = ++lastBindId;
        binds[id] = new Bind { binder = binder, path = Path.GetFullPath(path) };
        return id;
    }

    /// <summary>The bound cpk of this binder named like the file (without its extension), or null.</summary>
    internal string FindBoundFile(string fileName)
    {
        var wanted = Path.GetFileNameWithoutExtension(fileName);
        string found = null;
        foreach (var pair in binds)
        {
            if (pair.Value.binder == this && string.Equals(Path.GetFileNameWithoutExtension(pair.Value.path), wanted, StringComparison.OrdinalIgnoreCase))
            {
                found = pair.Value.path;
            }
        }
        return found;
    }

    public static Status GetStatus(uint bindId)
    {
        return binds.ContainsKey(bindId) ? Status.Complete : Status.None;
    }

    public static void Unbind(uint bindId)
    {
        binds.Remove(bindId);
    }

    /// <summary>Removes every bind of this binder.</summary>
    public void Dispose()
    {
        var ids = new List<uint>();
        foreach (var pair in binds)
        {
            if (pair.Value.binder == this)
            {
                ids.Add(pair.Key);
            }
        }
        foreach (var id in ids)
        {
            binds.Remove(id);
        }
    }
}
