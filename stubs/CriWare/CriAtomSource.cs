// Stand-in for the CRIWARE plugin's CriAtomSource (CRI ADX2 is not available here).
using UnityEngine;

/// <summary>
/// A component that plays the cues of one cue sheet through its own player. Volume, pitch and
/// AISAC values go to the player and to its playbacks at once.
/// </summary>
public class CriAtomSource : MonoBehaviour
{
    /// <summary>State of the source, from its player.</summary>
    public enum Status
    {
        Stop = 0,
        Prep,
        Playing,
        PlayEnd,
        Error,
    }

    private readonly CriAtomExPlayer sourcePlayer = new CriAtomExPlayer();
    private float sourceVolume = 1f;
    private float sourcePitch;

    public CriAtomExPlayer player
    {
        get { return sourcePlayer; }
    }

    /// <summary>The sheet whose cues Play plays.</summary>
    public string cueSheet { get; set; }

    public bool androidUseLowLatencyVoicePool { get; set; }

    public float volume
    {
        get { return sourceVolume; }
        set
        {
            sourceVolume = value;
            sourcePlayer.SetVolume(value);
            sourcePlayer.UpdateAll();
        }
    }

    /// <summary>Pitch in cents.</summary>
    public float pitch
    {
        get { return sourcePitch; }
        set
        {
            sourcePitch = value;
            sourcePlayer.SetPitch(value);
            sourcePlayer.UpdateAll();
        }
    }

    public Status status
    {
        get { return (Status)(int)sourcePlayer.GetStatus(); }
    }

    /// <summary>Milliseconds played by the latest playback.</summary>
    public long time
    {
        get { return sourcePlayer.GetTime(); }
    }

    /// <summary>Plays the cue of the source's sheet (or of any loaded sheet when the sheet has none).</summary>
    public CriAtomExPlayback Play(string cueName)
    {
        sourcePlayer.SetCue(CriAtom.GetAcb(cueSheet), cueName);
        return sourcePlayer.Start();
    }

    /// <summary>Stops every playback of the source at once.</summary>
    public void Stop()
    {
        sourcePlayer.Stop(true);
    }

    public void Pause(bool sw)
    {
        sourcePlayer.Pause(sw);
    }

    public bool IsPaused()
    {
        return sourcePlayer.IsPaused();
    }

    public void SetAisacControl(string controlName, float value)
    {
        sourcePlayer.SetAisacControl(controlName, value);
        sourcePlayer.UpdateAll();
    }

    private void OnDestroy()
    {
        sourcePlayer.Dispose();
    }
}
