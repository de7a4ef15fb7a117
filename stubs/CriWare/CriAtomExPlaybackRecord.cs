// Part of the stand-in for CRI ADX2 (not available here): the state of one playback.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One sounding of a cue. It is Prep on the frame it was made, Playing after, and Removed when it
/// was stopped, when its cue's length has played (a cue of length 0, or a looped player, plays on
/// until stopped), when its sheet was removed, or at once when its cue was found in no sheet. Its
/// clock follows the engine's unscaled virtual time while it is neither paused (itself or its
/// player) nor held by Prepare.
/// </summary>
internal class CriAtomExPlaybackRecord
{
    private static readonly Dictionary<uint, CriAtomExPlaybackRecord> live = new Dictionary<uint, CriAtomExPlaybackRecord>();
    private static uint lastId;

    internal readonly uint id;
    internal readonly CriAtomExPlayer player;
    internal readonly string cueName;
    internal readonly bool found;
    private readonly CriAtomExAcb acb;
    private readonly long length;
    private readonly bool loop;
    private readonly long startTime;
    private readonly int createdFrame;
    private readonly float createdTime;

    internal bool prepared;
    internal bool paused;
    internal bool stoppedByCall;
    private bool ended;
    private float stopAt = -1f;
    private double played;
    private bool running;
    private float runningSince;

    internal float volume;
    internal float pitch;
    internal int blockIndex;
    internal readonly Dictionary<string, float> aisac = new Dictionary<string, float>();
    internal readonly Dictionary<string, string> selectors = new Dictionary<string, string>();

    internal CriAtomExPlaybackRecord(CriAtomExPlayer player, string cueName, CriAtomExAcb acb, bool found, long length, bool loop, long startTime, bool prepared)
    {
        id = ++lastId;
        if (id == 0)
        {
            id = ++lastId;
        }
        this.player = player;
        this.cueName = cueName;
        this.acb = acb;
        this.found = found;
        this.length = length;
        this.loop = loop;
        this.startTime = startTime < 0 ? 0 : startTime;
        this.prepared = prepared;
        createdFrame = Time.frameCount;
        createdTime = Now;
        runningSince = createdTime;
        ended = !found;
        Prune();
        if (!ended)
        {
            live[id] = this;
        }
        Sync();
    }

    private static float Now
    {
        get { return Time.unscaledTime; }
    }

    /// <summary>The playback of that id that has not ended, or null.</summary>
    internal static CriAtomExPlaybackRecord Find(uint id)
    {
        CriAtomExPlaybackRecord record;
        return live.TryGetValue(id, out record) ? record : null;
    }

    /// <summary>Lets every live playback see whether its time has come (an ended one leaves the list).</summary>
    private static void Prune()
    {
        foreach (var record in new List<CriAtomExPlaybackRecord>(live.Values))
        {
            record.Sync();
        }
    }

    /// <summary>Counts the time played up to now and ends the playback when its time has come.</summary>
    internal void Sync()
    {
        float now = Now;
        if (!ended)
        {
            if (running && now > runningSince)
            {
                played += (now - runningSince) * 1000.0;
            }
            runningSince = now;
            if (acb != null && acb.disposed)
            {
                ended = true;
            }
            else if (0f <= stopAt && stopAt <= now)
            {
                ended = true;
            }
            else if (!loop && 0 < length && length <= startTime + played)
            {
                ended = true;
            }
            if (ended)
            {
                live.Remove(id);
            }
        }
        running = !ended && !prepared && !paused && !player.paused;
    }

    internal CriAtomExPlayback.Status GetStatus()
    {
        Sync();
        if (ended)
        {
            return CriAtomExPlayback.Status.Removed;
        }
        if (Time.frameCount == createdFrame && Now == createdTime)
        {
            return CriAtomExPlayback.Status.Prep;
        }
        return CriAtomExPlayback.Status.Playing;
    }

    internal bool IsEnded()
    {
        Sync();
        return ended;
    }

    /// <summary>Milliseconds from the cue's start (the start time included).</summary>
    internal long GetTime()
    {
        Sync();
        long time = startTime + (long)played;
        if (!loop && 0 < length && length < time)
        {
            time = length;
        }
        return time;
    }

    /// <summary>Ends it now, or after fadeOutMs when a positive fade-out is given.</summary>
    internal void Stop(int fadeOutMs)
    {
        Sync();
        if (ended)
        {
            return;
        }
        stoppedByCall = true;
        if (0 < fadeOutMs)
        {
            float at = Now + fadeOutMs / 1000f;
            if (stopAt < 0f || at < stopAt)
            {
                stopAt = at;
            }
        }
        else
        {
            ended = true;
            live.Remove(id);
        }
        Sync();
    }
}
