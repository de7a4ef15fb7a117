// Stand-in for the CRIWARE plugin's CriFsBindRequest (CRI ADX2 is not available here).
using System.Collections;
using UnityEngine;

/// <summary>
/// The result of CriFsUtility.BindCpk. The stand-in decides at once: error is null and bindId set
/// when the file exists, error says why otherwise.
/// </summary>
public class CriFsBindRequest
{
    internal CriFsBindRequest(string path, uint bindId, string error)
    {
        this.path = path;
        this.bindId = bindId;
        this.error = error;
    }

    public string path { get; private set; }
    public uint bindId { get; private set; }
    public string error { get; private set; }
    public bool isDone { get { return true; } }

    /// <summary>A coroutine on the behaviour that ends when the request is done.</summary>
    public Coroutine WaitForDone(MonoBehaviour mb)
    {
        return mb.StartCoroutine(Wait());
    }

    private IEnumerator Wait()
    {
        while (!isDone)
        {
            yield return null;
        }
    }
}
