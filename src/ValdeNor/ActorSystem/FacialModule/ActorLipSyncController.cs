/*
 * Drives an actor's mouth from a precomputed viseme sequence that plays in step with a voice cue.
 * Setup maps the context's blend-shape names to mesh blend-shape indices for the morph target and
 * keeps a copy, so viseme overrides can be undone later. LipSync waits until no sync is running,
 * loads the sequence asset, then starts the voice through SoundManager. Update then copies the
 * sequence frame at the current playback time into the base class's Frame, at most once per 0.1
 * seconds. When the playback reports Removed, Update clears the state and signals the observable
 * returned by LipSync. The fields currPlayInfo, currentSequence, syncing and playObservable are
 * shared between LipSync's callbacks and Update.
 */
using System;
using System.Linq;
using UnityEngine;
using CRI.Adx2;
using VELBEVEX.AssetBundle;
using UniRx;
using UniRx.Triggers;
using Game.Require;

namespace ValdeNor.ActorSystem.FacialModule
{
  [RequireComponent(typeof(AudioSource))]
  [RequireComponent(typeof(OVRLipSyncContextMorphTarget))]
  public sealed class ActorLipSyncController : OVRLipSyncContextBase
  {
    private OVRLipSyncContextMorphTarget morphTarget;
    private ActorLipSyncContext context;
    public OVRLipSyncSequence currentSequence;
    public PlayInfo CurrPlayInfo { get { return currPlayInfo; } }
    /// <summary>
    /// Non-null only while a voice started by LipSync is tracked; Update does nothing while it is
    /// null.
    /// </summary>
    private PlayInfo currPlayInfo = null;
    /// <summary>
    /// Replaced on every LipSync call; Update emits the cue name and completes it once playback is
    /// Removed.
    /// </summary>
    private Subject<string> playObservable = null;

    /// <summary>
    /// Accumulates frame time so sequence sampling happens at most once per UpdateInterval.
    /// </summary>
    private float updateTimer = 0.0f;
    private const float UpdateInterval = 0.1f;

    /// <summary>
    /// Snapshot of the viseme-to-blend-shape map taken in Setup; ChangeAaViseme and ResetAViseme
    /// restore from it.
    /// </summary>
    private int[] initialVisemeToBlendTargets;
    /// <summary>
    /// Indexed by preset id; GetAfterLipSyncMouthId never reads index 0, so valid ids are 1 to 25
    /// of the 26 entries.
    /// </summary>
    private int[] afterLipSyncMouthId = 
    {
        22,
        22, 
        23, 
        24, 
        24, 
        22, 
        23, 
        23, 
        22, 
        23, 
        24, 
        23, 
        23, 
        23, 
        23, 
        22, 
        22, 
        22, 
        22, 
        22, 
        23, 
        22, 
        22, 
        23, 
        24, 
        24,
    };
    /// <summary>
    /// Set true once a sequence has loaded, false when playback is Removed; LipSync waits for it to
    /// be false before starting a new load.
    /// </summary>
    private bool syncing;

    public override bool IsLipSyncing()
    {
      return syncing;
    }

    public int GetAfterLipSyncMouthId(int presetId) 
    {
      // Out-of-range ids are logged and clamped rather than rejected, e.g. presetId 30 becomes 25
      // and presetId 0 becomes 1.
      if (presetId < 1 || afterLipSyncMouthId.Count() <= presetId)
      {
        Debug.LogWarning("presetId: " + presetId + " is invalid.");
        presetId = Mathf.Clamp(presetId, 1, afterLipSyncMouthId.Count() - 1);
      }
      return afterLipSyncMouthId[presetId];
    }

    public void Setup(ActorLipSyncContext context, ActorRenderers renderers, ActorFacialController facial)
    {
      this.context = context;
      this.morphTarget = GetComponent<OVRLipSyncContextMorphTarget>();

      var renderer = renderers.GetRenderer(context.rendererName) as SkinnedMeshRenderer;
      // If the named renderer is missing or is not a SkinnedMeshRenderer, setup stops here and the
      // morph-target map and its snapshot stay unset.
      if (renderer == null) { return; }

      morphTarget.skinnedMeshRenderer = renderer;
      var mesh = renderer.sharedMesh;

      // Each context name maps to the first mesh blend shape whose name contains it;
      // FirstOrDefault yields 0 when nothing matches, so an unmatched name silently drives shape
      // 0.
      morphTarget.VisemeToBlendTargets = context.blendTargets
          .Select(shapeName =>
              Enumerable.Range(0, mesh.blendShapeCount)
                  .Where(shapeIndex => mesh.GetBlendShapeName(shapeIndex).IndexOf(shapeName) >= 0)
                  .FirstOrDefault())
          .ToArray();

      initialVisemeToBlendTargets = new int[morphTarget.VisemeToBlendTargets.Length];
      Array.Copy(morphTarget.VisemeToBlendTargets, initialVisemeToBlendTargets, morphTarget.VisemeToBlendTargets.Length);
    }

    public void ChangeAaViseme(int index)
    {
      Array.Copy(initialVisemeToBlendTargets, morphTarget.VisemeToBlendTargets, morphTarget.VisemeToBlendTargets.Length);
      // Restores the snapshot first so only one override is active, then points viseme slot 10,
      // which is "aa" in OVRLipSync's viseme order, at the given blend shape.
      morphTarget.VisemeToBlendTargets[10] = index;
    }

    public void ResetAViseme()
    {
      Array.Copy(initialVisemeToBlendTargets, morphTarget.VisemeToBlendTargets, morphTarget.VisemeToBlendTargets.Length);
    }

    protected override void Awake()
    {
      base.Awake();

      morphTarget = GetComponent<OVRLipSyncContextMorphTarget>();
    }

    void Update()
    {
      if (currPlayInfo == null) { return; }

      updateTimer += Time.deltaTime;
      // Statuses other than Playing and Removed only advance the timer and leave all state
      // unchanged.
      var status = SoundManager.GetStatus(currPlayInfo);
      if (status == CriAtomExPlayback.Status.Playing)
      {
        if (currentSequence != null)
        {
          if (updateTimer >= UpdateInterval)
          {
            var sec = SoundManager.GetTime(currPlayInfo);
            var src = currentSequence.GetFrameAtTime(sec);

            if (src != null)
            {
              // Frames are sampled by the cue's playback time rather than elapsed frame time, so
              // the mouth stays aligned with the audio even when frames are slow.
              Frame.CopyInput(src);
            }
            updateTimer = 0.0f;
          }
        }
      }
      else if (status == CriAtomExPlayback.Status.Removed)
      {
        // Order matters: observers receive the cue name before completion, and the fields are
        // cleared only afterwards so currPlayInfo is still readable here.
        syncing = false;
        if (playObservable != null)
        {
          playObservable.OnNext(currPlayInfo.cueName);
          playObservable.OnCompleted();
        }
        currPlayInfo = null;
        playObservable = null;
      }
    }

    /// <summary>
    /// Plays a clip directly on the AudioSource, separate from the SoundManager path; IsSpeaking
    /// reflects only this AudioSource.
    /// </summary>
    public void Speak(AudioClip clip) {
      audioSource.clip = clip;
      audioSource.Play();
    }

    public bool IsSpeaking { get { return audioSource.isPlaying; } }

    public string LatestVoiceLabel
    {
      get { return latestVoiceLabel; } 
      // Stored upper-cased, the same form LipSync passes to SoundManager.PlayVoice.
      set { latestVoiceLabel = value.ToUpper(); }
    }

    private string latestVoiceLabel;

    public IObservable<string> LipSync(string voiceLabel)
    {
      playObservable = new Subject<string>();
      var voiceLabelLower = voiceLabel.ToLower();
      var voiceLabelUpper = voiceLabel.ToUpper();

      try
      {
        // ForceHide stays set until the Finally callback of the load pipeline clears it.
        DontDestroy<LoadingProgress>.Instance.ForceHide = true;

        // Labels containing "vo_" load from a single path under the sequence directory; any other
        // label uses its first five characters as a subfolder, e.g. "ABCDE_01" gives folder
        // "abcde" and asset "abcde_01_lipsync".
        if (voiceLabelLower.Contains("vo_"))
        {
          var lipsyncName = context.lipSyncSequenceDir + "/" + voiceLabelLower + "_lipsync";

          // The Where and Take(1) pair delays the load until the first frame with no sync running,
          // so a new request waits behind the current one.
          this.UpdateAsObservable()
          .Where((Unit _) => !syncing).Take(1)
          .ContinueWith(_ =>
          {
            return AssetLoader.LoadAsObservable<OVRLipSyncSequence>(lipsyncName, true, (ex, retry, critical, ignore) =>
            {
              ignore();
            });
          })
          .Finally(() =>
          {
            // Finally runs whether the load succeeded or failed, so the voice always plays;
            // priming the timer makes the first Update sample a frame immediately.
            updateTimer = UpdateInterval;
            currPlayInfo = SoundManager.PlayVoice(voiceLabelUpper);
            DontDestroy<LoadingProgress>.Instance.ForceHide = false;
          })
          .Subscribe(lipsyncData =>
          {
            currentSequence = lipsyncData;
            syncing = true;
          },
          ex =>
          {
            Debug.LogError("lipsync download error: " + lipsyncName + " が読み込めません。");
            currentSequence = null;
          },
          () => { })
          .AddTo(this);
        }
        else
        {
          // Substring(0, 5) throws for labels shorter than five characters; that exception is
          // caught below and sent to the returned observable as an error.
          var dirName = context.lipSyncSequenceDir + "/" + voiceLabelLower.Substring(0, 5).ToLower();
          var lipsyncName = voiceLabelLower + "_lipsync";

          this.UpdateAsObservable()
          .Where((Unit _) => !syncing).Take(1)
          .ContinueWith(_ =>
          {
            return AssetLoader.LoadAsObservable<OVRLipSyncSequence>(dirName, lipsyncName, true, (ex, retry, critical, ignore) =>
            {
              ignore();
            });
          })
          .Finally(() =>
          {
            updateTimer = UpdateInterval;
            currPlayInfo = SoundManager.PlayVoice(voiceLabelUpper);
            DontDestroy<LoadingProgress>.Instance.ForceHide = false;
          })
          .Subscribe(lipsyncData =>
          {
            currentSequence = lipsyncData;
            syncing = true;
          },
          ex =>
          {
            Debug.LogError("lipsync download error: " + lipsyncName + " が読み込めません。");
            currentSequence = null;
          },
          () => { })
          .AddTo(this);
        }
      }
      catch(Exception e)
      {
        // Only errors thrown while building the pipeline arrive here; load errors inside the
        // pipeline go to the Subscribe error handler instead.
        playObservable.OnError(e);
      }
      return playObservable.AsObservable();
    }

  }
}
