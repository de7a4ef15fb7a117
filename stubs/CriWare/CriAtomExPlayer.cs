// Stand-in for the CRIWARE plugin's CriAtomExPlayer (CRI ADX2 is not available here).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays cues. The settings (cue, start time, volume, pitch, fades, AISAC, selector labels, first
/// block) are stored and given to each playback that Start or Prepare makes; Update and UpdateAll
/// give the current volume, pitch, AISAC and labels to playbacks already made. A cue set with no
/// sheet is looked for in every loaded sheet. Stop ends the playbacks at once, or after the
/// fade-out time when a fader is attached and the time is positive.
/// </summary>
public class CriAtomExPlayer : IDisposable
{
    /// <summary>State of the player, from its latest playback.</summary>
    public enum Status
    {
        Stop = 0,
        Prep,
        Playing,
        PlayEnd,
        Error,
    }

    private readonly List<CriAtomExPlaybackRecord> playbacks = new List<CriAtomExPlaybackRecord>();
    private CriAtomExPlaybackRecord latest;

    private CriAtomExAcb cueAcb;
    private string cueName;
    private bool loop;
    private long startTime;
    private float volume = 1f;
    private float pitch;
    private bool faderAttached;
    private int fadeInTime;
    private int fadeInStartOffset;
    private int fadeOutTime;
    private int firstBlockIndex = -1;
    private readonly Dictionary<string, float> aisac = new Dictionary<string, float>();
    private readonly Dictionary<string, string> selectors = new Dictionary<string, string>();

    /// <summary>Whether the whole player is paused (Pause(true)).</summary>
    internal bool paused { get; private set; }

    public CriAtomExPlayer()
    {
    }

    public CriAtomExPlayer(bool enableAudioSyncedTimer)
    {
    }

    public void AttachFader()
    {
        faderAttached = true;
    }

    /// <summary>Whether cues loop until stopped, whatever their length.</summary>
    public void Loop(bool sw)
    {
        loop = sw;
    }

    /// <summary>Where in the cue the next playback starts, in milliseconds.</summary>
    public void SetStartTime(long startTimeMs)
    {
        startTime = startTimeMs;
    }

    public void SetVolume(float volume)
    {
        this.volume = volume;
    }

    /// <summary>Pitch in cents.</summary>
    public void SetPitch(float pitch)
    {
        this.pitch = pitch;
    }

    public void SetFadeInTime(int ms)
    {
        fadeInTime = ms;
    }

    public void SetFadeInStartOffset(int ms)
    {
        fadeInStartOffset = ms;
    }

    /// <summary>Fade-out time of a stop, in milliseconds (0 or less: none).</summary>
    public void SetFadeOutTime(int ms)
    {
        fadeOutTime = ms;
    }

    public void SetFirstBlockIndex(int index)
    {
        firstBlockIndex = index;
    }

    public void SetAisacControl(string controlName, float value)
    {
        aisac[controlName] = value;
    }

    public void SetSelectorLabel(string selector, string label)
    {
        selectors[selector] = label;
    }

    public void ClearSelectorLabels()
    {
        selectors.Clear();
    }

    /// <summary>The cue of the next playback: in that sheet, or in any loaded sheet when it is null.</summary>
    public void SetCue(CriAtomExAcb acb, string name)
    {
        cueAcb = acb;
        cueName = name;
    }

    /// <summary>Back to the first settings (the cue stays).</summary>
    public void ResetParameters()
    {
        loop = false;
        startTime = 0;
        volume = 1f;
        pitch = 0f;
        fadeInTime = 0;
        fadeInStartOffset = 0;
        fadeOutTime = 0;
        firstBlockIndex = -1;
        aisac.Clear();
        selectors.Clear();
    }

    /// <summary>Plays the cue set.</summary>
    public CriAtomExPlayback Start()
    {
        return new CriAtomExPlayback(Make(false));
    }

    /// <summary>Makes a playback of the cue set that holds still until resumed (ResumeMode.PreparedPlayback).</summary>
    public CriAtomExPlayback Prepare()
    {
        return new CriAtomExPlayback(Make(true));
    }

    private CriAtomExPlaybackRecord Make(bool prepared)
    {
        playbacks.RemoveAll(p => p.IsEnded());
        long length = 0;
        bool found = false;
        CriAtomExAcb acb = cueAcb;
        if (cueName != null)
        {
            if (acb != null)
            {
                found = acb.TryGetLength(cueName, out length);
            }
            else
            {
                acb = CriAtom.FindCue(cueName, out length);
                found = acb != null;
            }
        }
        if (!found)
        {
            Debug.LogWarning("CriAtomExPlayer: cue not found: " + (cueName ?? "(none)"));
        }
        var record = new CriAtomExPlaybackRecord(this, cueName, acb, found, length, loop || length == 0, startTime, prepared);
        record.blockIndex = firstBlockIndex;
        Apply(record);
        playbacks.Add(record);
        latest = record;
        return record;
    }

    /// <summary>
    /// Gives the volume, pitch and AISAC values to the playback; the selector labels replace its
    /// own when it is this player's, else are added to them.
    /// </summary>
    private void Apply(CriAtomExPlaybackRecord record)
    {
        record.volume = volume;
        record.pitch = pitch;
        foreach (var pair in aisac)
        {
            record.aisac[pair.Key] = pair.Value;
        }
        if (record.player == this)
        {
            record.selectors.Clear();
        }
        foreach (var pair in selectors)
        {
            record.selectors[pair.Key] = pair.Value;
        }
    }

    public void Stop()
    {
        Stop(false);
    }

    /// <summary>Stops every playback: at once when ignoresReleaseTime, else after the fade-out time if a fader is attached.</summary>
    public void Stop(bool ignoresReleaseTime)
    {
        int fade = (!ignoresReleaseTime && faderAttached) ? fadeOutTime : 0;
        foreach (var record in playbacks)
        {
            record.Stop(fade);
        }
    }

    /// <summary>Pauses (true) or releases the pause of (false) the whole player.</summary>
    public void Pause(bool sw)
    {
        foreach (var record in playbacks)
        {
            record.Sync();
        }
        paused = sw;
        foreach (var record in playbacks)
        {
            record.Sync();
        }
    }

    public bool IsPaused()
    {
        return paused;
    }

    /// <summary>Gives the current volume, pitch, AISAC and labels to the playback.</summary>
    public void Update(CriAtomExPlayback playback)
    {
        var record = CriAtomExPlaybackRecord.Find(playback.id);
        if (record != null)
        {
            Apply(record);
        }
    }

    /// <summary>Gives the current volume, pitch, AISAC and labels to every playback of this player.</summary>
    public void UpdateAll()
    {
        foreach (var record in playbacks)
        {
            Apply(record);
        }
    }

    public Status GetStatus()
    {
        if (latest == null)
        {
            return Status.Stop;
        }
        if (!latest.found)
        {
            return Status.Error;
        }
        switch (latest.GetStatus())
        {
            case CriAtomExPlayback.Status.Prep:
                return Status.Prep;
            case CriAtomExPlayback.Status.Playing:
                return Status.Playing;
            default:
                return latest.stoppedByCall ? Status.Stop : Status.PlayEnd;
        }
    }

    /// <summary>Milliseconds played by the latest playback.</summary>
    public long GetTime()
    {
        return latest == null ? 0 : latest.GetTime();
    }

    /// <summary>Ends every playback.</summary>
    public void Dispose()
    {
        foreach (var record in playbacks)
        {
            record.Stop(0);
        }
        playbacks.Clear();
    }
}
