// Stand-in for the CRIWARE plugin's CriAtomCueSheet (CRI ADX2 is not available here).

/// <summary>
/// A cue sheet registered with CriAtom by name. acb stays null when its file was not found.
/// </summary>
public class CriAtomCueSheet
{
    public string name;
    public string acbFile;
    public string awbFile;
    public CriAtomExAcb acb;
}
