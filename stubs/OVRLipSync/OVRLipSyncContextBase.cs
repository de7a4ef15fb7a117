// Stand-in for Oculus OVRLipSyncContextBase (the lip sync plugin is not available here): the audio source a context listens to and
// the current frame of viseme weights that the morph target shows.
using UnityEngine;

public class OVRLipSyncContextBase : MonoBehaviour
{
    private readonly OVRLipSync.Frame frame = new OVRLipSync.Frame();

    /// <summary>The audio the context follows.</summary>
    public AudioSource audioSource { get; set; }

    /// <summary>The current viseme weights.</summary>
    public OVRLipSync.Frame Frame { get { return frame; } }

    protected virtual void Awake()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
    }

    /// <summary>Whether the context is following a voice now.</summary>
    public virtual bool IsLipSyncing()
    {
        return audioSource != null && audioSource.isPlaying;
    }
}
