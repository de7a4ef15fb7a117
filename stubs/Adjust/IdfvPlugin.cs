// Stand-in for the IDFV native plugin (iOS's identifier for vendor; no such device here): the id is
// empty, as on a device that gives none.
public static class IdfvPlugin
{
    /// <summary>The identifier for vendor; empty here.</summary>
    public static string GetIdfv()
    {
        return string.Empty;
    }
}
