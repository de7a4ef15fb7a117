// Stand-in for the CRIWARE plugin's CriAtomExPlayback (CRI ADX2 is not available here).

/// <summary>
/// A handle on one sounding of a cue, made by CriAtomExPlayer.Start or Prepare (or by id). The
/// default handle (id 0) is Removed.
/// </summary>
public struct CriAtomExPlayback
{
    /// <summary>State of a playback: Prep on the frame it was made, Playing, then Removed.</summary>
    public enum Status
    {
        Prep = 0,
        Playing,
        Removed,
    }

    private readonly CriAtomExPlaybackRecord record;
    private readonly uint playbackId;

    internal CriAtomExPlayback(CriAtomExPlaybackRecord record)
    {
        this.record = record;
        playbackId = record == null ? 0 : record.id;
    }

    /// <summary>The handle of the playback with that id (Removed when it has ended).</summary>
    public CriAtomExPlayback(uint id)
    {
        record = CriAtomExPlaybackRecord.Find(id);
        playbackId = id;
    }

    public uint id
    {
        get { return playbackId; }
    }

    public Status status
    {
        get { return GetStatus(); }
    }

    public Status GetStatus()
    {
        return record == null ? Status.Removed : record.GetStatus();
    }

    /// <summary>Milliseconds played from the cue's start.</summary>
    public long time
    {
        get { return record == null ? 0 : record.GetTime(); }
    }

    /// <summary>Milliseconds played, as heard (the stand-in's device has no delay).</summary>
    public long timeSyncedWithAudio
    {
        get { return time; }
    }

    /// <summary>Pauses (true) or releases a pause and a prepared hold (false), as Resume of all playbacks.</summary>
    public void Pause(bool sw = true)
    {
        if (record == null)
        {
            return;
        }
        record.Sync();
        record.paused = sw;
        if (!sw) record.prepared = false;
        record.Sync();
    }

    public void Resume(CriAtomEx.ResumeMode mode)
    {
        if (record == null)
        {
            return;
        }
        record.Sync();
        if (mode != CriAtomEx.ResumeMode.PreparedPlayback)
        {
            record.paused = false;
        }
        if (mode != CriAtomEx.ResumeMode.PausedPlayback)
        {
            record.prepared = false;
        }
        record.Sync();
    }

    public bool IsPaused()
    {
        return record != null && (record.paused || record.prepared || record.player.paused);
    }

    /// <summary>Queues the block that plays after the current one.</summary>
    public void SetNextBlockIndex(int index)
    {
        if (record != null)
        {
            record.blockIndex = index;
        }
    }

    // What the stand-in's device holds for the playback (not in the plugin; for tests).

    /// <summary>The cue played, or null.</summary>
    public string cueName
    {
        get { return record == null ? null : record.cueName; }
    }

    /// <summary>The volume applied to the playback.</summary>
    public float volume
    {
        get { return record == null ? 0f : record.volume; }
    }

    /// <summary>The pitch applied to the playback, in cents.</summary>
    public float pitch
    {
        get { return record == null ? 0f : record.pitch; }
    }

    /// <summary>The block playing (the first block set, then the next one queued); -1 for none.</summary>
    public int blockIndex
    {
        get { return record == null ? -1 : record.blockIndex; }
    }

    /// <summary>The label set on the selector, or null.</summary>
    public string GetSelectorLabel(string selectorName)
    {
        string label;
        return record != null && record.selectors.TryGetValue(selectorName, out label) ? label : null;
    }

    /// <summary>The AISAC control's value, or 0.</summary>
    public float GetAisacControl(string controlName)
    {
        float value;
        return record != null && record.aisac.TryGetValue(controlName, out value) ? value : 0f;
    }
}
