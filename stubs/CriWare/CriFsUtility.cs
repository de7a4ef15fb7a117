// Stand-in for the CRIWARE plugin's CriFsUtility (CRI ADX2 is not available here).

/// <summary>
/// File helpers of the plugin: only the cpk bind.
/// </summary>
public static class CriFsUtility
{
    /// <summary>Binds the cpk file to the binder; the request fails when the file does not exist.</summary>
    public static CriFsBindRequest BindCpk(CriFsBinder targetBinder, string srcPath)
    {
        uint bindId = CriFsBinder.BindFile(targetBinder, srcPath);
        if (bindId == 0)
        {
            string error = targetBinder == null ? "CriFsUtility.BindCpk: no binder" : "CriFsUtility.BindCpk: file not found: " + srcPath;
            return new CriFsBindRequest(srcPath, 0, error);
        }
        return new CriFsBindRequest(srcPath, bindId, null);
    }
}
