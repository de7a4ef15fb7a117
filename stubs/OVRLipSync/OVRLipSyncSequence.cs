// Stand-in for Oculus OVRLipSyncSequence (the lip sync plugin is not available here): a baked track of frames at a fixed rate.
using System.Collections.Generic;
using UnityEngine;

public class OVRLipSyncSequence : ScriptableObject
{
    /// <summary>The frames, one every 1/100 s of the voice.</summary>
    public List<OVRLipSync.Frame> entries = new List<OVRLipSync.Frame>();
    public float length;

    /// <summary>The frame at a time of the voice, the last one past the end; null when there are none.</summary>
    public OVRLipSync.Frame GetFrameAtTime(float time)
    {
        if (entries == null || entries.Count == 0)
        {
            return null;
        }
        int index = length > 0f
            ? Mathf.FloorToInt(time / length * entries.Count)
            : 0;
        return entries[Mathf.Clamp(index, 0, entries.Count - 1)];
    }
}
