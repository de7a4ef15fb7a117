/*
 * Drives game audio through the CRI ADX2 (CriAtom) library from one persistent singleton component
 * that owns a pool of player components for each sound category. Static entry points look up a
 * cue's sheet, pick a player and return a PlayInfo. The player is a free one, or for BGM block
 * switching and selector changes the one already holding the cue. The PlayInfo's instanceId is the
 * playback id, and later calls find the player again by matching that id. Each nested player
 * starts a cue by preparing it and then resuming it, tracks fade-out stops, and ramps volume,
 * pitch and AISAC frame by frame in coroutines. Static state holds the latency offsets and an
 * initialized flag, and that flag gates most control calls until the latency estimator started in
 * Start has finished. Loading, unloading and downloading cue sheets go through the serialized
 * loader and downloader, with coroutines that wait on playback, binding or download state before
 * the next step.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
//==========================================================================
//
//  CriAdx用サウンドマネージャー
//
//==========================================================================

namespace CRI.Adx2
{

	/// <summary>
	/// Singleton kept across scene loads. RequireComponent makes Unity add a CriAtom to the same
	/// GameObject, which Awake stores in m_atom and GetSheetName searches for loaded cue sheets.
	/// </summary>
	[RequireComponent(typeof(CriAtom))]
	public class SoundManager : Game.Require.DontDestroy<SoundManager>
	{
#region カテゴリ変数
		/// <summary>
		/// Pooled BGM player. m_playback comes from Prepare, and later calls branch on its status:
		/// Prep means prepared and silent, Playing means started, Removed means it can be prepared
		/// again. m_isFadeOutProgress keeps a stopping player from counting as finished until the
		/// Stopped coroutine sees the playback removed.
		/// </summary>
		private class BGMPlayer : SoundInfo, ISoundPlayer
		{
			public BGMPlayer() : base(){}

			/// <summary>
			/// 変数初期化
			/// </summary>
			public uint Prepare(string cueName, string sheetName, int blockId=-1, float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float sourceVolume = 1f,float categoryVolume = 1f, float pitch = 0.0f, bool onPlay=false, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
			{
				// Source volume times category volume is applied at once, e.g. 0.5 × 0.8 = 0.4, so
				// the prepared voice already has its level; any fade-in comes from the player's
				// fade-in time set below.
				SetVolume(sourceVolume, categoryVolume, 0.0f);
				m_source.player.SetCue(CriAtom.GetAcb(sheetName), cueName);

				m_cueName = cueName;
				m_sheetName = sheetName;

				// A non-negative block index picks the block the cue starts from and the start
				// time is then ignored; with the default -1 the start time in seconds is sent in
				// milliseconds, e.g. 1.25 s becomes 1250.
				if(0<=blockId)
				{
					m_source.player.SetFirstBlockIndex(blockId);
				}
				else
				{
					m_source.player.SetStartTime((long)(startTime * 1000f));
				}

				// Fade-in length and fade-in start offset are both sent in milliseconds and
				// truncated by the int cast, so 0.0005 s becomes 0.
				m_source.player.SetFadeInTime((int)(fadeTime*1000));
				m_source.player.SetFadeInStartOffset((int)(delayTime*1000));
				m_source.player.SetPitch(pitch);
				// The prepared playback loads the cue without sounding; _Play releases it later.
				// Callbacks and both flags are replaced here, so a reused player never fires the
				// previous cue's callbacks.
				m_playback = m_source.player.Prepare();
				m_playStartDelegate = startCallback;
				m_playStopDelegate = stopCallback;
				m_isFadeOutProgress = false;
				m_isPlayToTheLast = false;

				if(onPlay)
				{
					// Play re-prepares only when the status is Removed, so a fresh prepared
					// playback goes straight to _Play and the values passed here start nothing
					// new.
					return Play(cueName,sheetName,-1,0.0f,0.0f,0.0f,sourceVolume,categoryVolume,0.0f);
				}
				else
				{
					return m_playback.id;
				}
			}

			/// <summary>
			/// サウンド再生
			/// </summary>
			public uint Play(string cueName, string sheetName, int blockId=-1, float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float sourceVolume = 1f, float categoryVolume = 1f, float pitch = 0.0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
			{
				m_isFadeOutProgress = false;
				m_isPlayToTheLast = false;

				// Without a block index a removed playback is prepared again with all given
				// settings and a prepared one is released by _Play; a playback already Playing is
				// left as it is and its id returned.
				if(blockId == -1)
				{
					if(m_playback.status == CriAtomExPlayback.Status.Removed)
					{
						Prepare(cueName,sheetName,blockId,startTime,fadeTime,delayTime,sourceVolume,categoryVolume,pitch,false,startCallback,stopCallback);
					}

					if(m_playback.status == CriAtomExPlayback.Status.Prep)
					{
						StartCoroutine(_Play());
					}
				}
				else
				{
					// With a block index and a running playback, SetNextBlockIndex moves the
					// running cue to that block instead of restarting it; otherwise the block
					// becomes the first block of a fresh prepare, with start time, fade and delay
					// forced to 0.
					if(m_playback.GetStatus() == CriAtomExPlayback.Status.Playing)
                    {
						m_playback.SetNextBlockIndex(blockId);
					}
					else
					{
						if(m_playback.status == CriAtomExPlayback.Status.Removed)
						{
							Prepare(cueName,sheetName,blockId,0.0f,0.0f,0.0f,sourceVolume,categoryVolume,pitch,false,startCallback,stopCallback);
						}

						if(m_playback.status == CriAtomExPlayback.Status.Prep)
						{
							StartCoroutine(_Play());
						}
					}
				}

				// The id may belong to a playback created just above, so callers keep it as the
				// instance id that GetPlayer(PlayInfo) matches.
				return m_playback.id;
			}

			/// <summary>
			/// 変数初期化
			/// </summary>
			public uint PrepareWithSelector(string cueName, string sheetName,string selectorName, string selectorLabel,float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float sourceVolume = 1f, float categoryVolume = 1f, float pitch = 0.0f, bool onPlay=false, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
			{
				// Same flow as Prepare, except the start is always chosen by time and a selector
				// label, when given, is applied before Prepare so the prepared playback already
				// uses it.
				SetVolume(sourceVolume, categoryVolume, 0.0f);

				m_source.player.SetCue(CriAtom.GetAcb(sheetName), cueName);

				m_cueName = cueName;
				m_sheetName = sheetName;

				m_source.player.SetStartTime((long)(startTime * 1000f));
				m_source.player.SetFadeInTime((int)(fadeTime*1000));
				m_source.player.SetFadeInStartOffset((int)(delayTime*1000));
				m_source.player.SetPitch(pitch);

//selector Labelを２回設定すると右下が残ってしまう？？なので[null]ケースを追加
				if(selectorLabel!=null)
				{
					// Clearing first leaves exactly one label on the player, and UpdateAll pushes
					// the change to playbacks already made from this player.
					m_source.player.ClearSelectorLabels();
					m_source.player.SetSelectorLabel(selectorName, selectorLabel);
					m_source.player.UpdateAll();
				}
				m_playback = m_source.player.Prepare();
				m_playStartDelegate = startCallback;
				m_playStopDelegate = stopCallback;
				m_isFadeOutProgress = false;
				m_isPlayToTheLast = false;

				if(onPlay)
				{
					// As in Prepare, the immediate play only releases the playback prepared above.
					return PlayWithSelector(cueName,sheetName,selectorName,selectorLabel,0.0f,0.0f,0.0f,sourceVolume,categoryVolume,0.0f);
				}
				else
				{
					return m_playback.id;
				}
			}

			/// <summary>
			/// サウンド再生
			/// </summary>
			public uint PlayWithSelector(string cueName, string sheetName,string selectorName, string selectorLabel,float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float sourceVolume = 1f, float categoryVolume = 1f, float pitch = 0.0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
			{
				m_isFadeOutProgress = false;
				m_isPlayToTheLast = false;

				// On a running playback only the selector label changes, so the cue keeps its
				// position and switches variation in place; otherwise the cue is prepared with the
				// label if needed and started.
				if(m_playback.GetStatus() == CriAtomExPlayback.Status.Playing)
				{
					m_source.player.ClearSelectorLabels();
					m_source.player.SetSelectorLabel(selectorName, selectorLabel);
					m_source.player.UpdateAll();
				}
				else
				{
					if(m_playback.status == CriAtomExPlayback.Status.Removed)
					{
						PrepareWithSelector(cueName,sheetName,selectorName,selectorLabel,0.0f,0.0f,0.0f,sourceVolume,categoryVolume,pitch,false,startCallback,stopCallback);
					}

					if(m_playback.status == CriAtomExPlayback.Status.Prep)
					{
						StartCoroutine(_Play());
					}
				}

				return m_playback.id;
			}

			public void Pause(bool prep=false)
			{
				// Status is checked twice: a playing playback is paused itself, and a playback
				// that is prepared or playing also has its source paused, so Resume has both
				// layers to release.
				if(m_playback.status == CriAtomExPlayback.Status.Playing)
				{
					m_playback.Pause(true);
				}

				switch(m_playback.status)
				{
					case CriAtomExPlayback.Status.Prep:
					case CriAtomExPlayback.Status.Playing:
						m_source.Pause(true);
						break;
				}

			}

			/// <summary>
			/// Releases the two pause layers set by Pause, source first and then the playback.
			/// </summary>
			public void Resume()
			{
				m_source.Pause(false);
				m_playback.Pause(false);
			}

			// fadeTime == -1 : 通常フェード(デフォルト値)
			// fadeTime == 0 : Cueに設定されたフェード無視して直ぐ切れる
			public void Stop(float fadeTime = -1f)
			{
				// After SetPlayToTheLast every Stop is ignored and the cue runs to its end;
				// ForceStop, or the next Prepare or Play, clears the flag.
				if(m_isPlayToTheLast)
				{
					return;
				}

				// Passing -1 to SetFadeOutTime leaves the fade to the cue data; Stopped then waits
				// for the playback to be removed before the player counts as finished.
				if(fadeTime==-1f)
				{
					m_source.player.SetFadeOutTime(-1);
					m_source.player.Stop(false);

					m_isFadeOutProgress = true;
					StartCoroutine(Stopped());
				}
				else if(fadeTime==0)
				{
					// Zero stops with Stop(true), which skips the release, so flags are cleared
					// now and any ramp or Stopped coroutine on this component is cancelled.
					m_source.player.SetFadeOutTime((int)(fadeTime*1000));
					m_source.player.Stop(true);

					m_isFadeOutProgress = false;
					m_isPlayToTheLast = false;
					StopAllCoroutines();
				}
				else
				{
					// Other values fade over the given seconds sent as milliseconds, e.g. 1.5 s
					// becomes 1500, and are watched by Stopped like the -1 case.
					m_source.player.SetFadeOutTime((int)(fadeTime*1000));
					m_source.player.Stop(false);

					m_isFadeOutProgress = true;
					StartCoroutine(Stopped());
				}
			}

			/// <summary>
			/// Stops no matter what SetPlayToTheLast or a running fade says. The source is unpaused
			/// before it is stopped, ResetParameters clears the settings left on the player by the
			/// last Prepare, and StopAllCoroutines ends every ramp and wait on this component.
			/// </summary>
			public void ForceStop(float fadeTime = -1f)
			{
				if(m_source.IsPaused())
				{
					m_source.Pause(false);
				}

				m_source.Stop();
				m_source.player.ResetParameters();

				m_isFadeOutProgress = false;
				m_isPlayToTheLast = false;
				StopAllCoroutines();
			}


			/// <summary>
			/// Only a player whose playback reads Playing, fading or not, gets the flag.
			/// </summary>
			public void SetPlayToTheLast()
			{
				if(IsPlaying(false))
				{
					m_isPlayToTheLast = true;
				}
			}

			/// <summary>
			/// WaitWhile runs the lambda once per frame: it keeps waiting while the playback is
			/// Prep, and on the first frame it reads Playing it resumes the prepared playback and
			/// ends. Any other status, such as Removed after a stop, logs and ends without starting
			/// anything.
			/// </summary>
			IEnumerator _Play()
			{
				yield return new WaitWhile(
					()=>
					{
						if(m_playback.status == CriAtomExPlayback.Status.Prep)
						{
							return true;
						}

						if(m_playback.status == CriAtomExPlayback.Status.Playing)
						{
							m_playback.Resume(CriAtomEx.ResumeMode.PreparedPlayback);
							return false;
						}

Debug.Log("error");
						return false;
					}
				);
			}

			/// <summary>
			/// Polls each frame until the fading playback is Removed, then unpauses the source,
			/// clears player parameters and both flags, and stops every coroutine on this
			/// component, this one included. IsFinished turns true only after this runs.
			/// </summary>
			IEnumerator Stopped()
			{
				yield return new WaitWhile(
					()=>
					{
						if(m_playback.status == CriAtomExPlayback.Status.Removed)
						{
							m_source.Pause(false);
							m_source.player.ResetParameters();
							m_isFadeOutProgress	= false;
							m_isPlayToTheLast	= false;
							StopAllCoroutines();
							return false;
						}

						return true;
					}
				);
			}

			/// <summary>
			/// The per-cue volume without the category factor; category-wide SetVolume and Mute
			/// pass it back in so only the category part changes.
			/// </summary>
			public float GetSourceVolume()
			{
				return m_sourceVolume;
			}

			public float GetVolume()
			{
				return m_source.volume;
			}

			/// <summary>
			/// The source volume is always stored. A positive time ramps to source × category, zero
			/// applies it at once, and a negative time changes nothing audible; SetSoundMode relies
			/// on that to store a category level for later plays without touching sounds already
			/// playing.
			/// </summary>
			public void SetVolume(float sourceVolume, float categoryVolume, float time = 0f)
			{
				m_sourceVolume = sourceVolume;

				if(0<time)
				{
					StartCoroutine(VolumeUpdate(sourceVolume * categoryVolume,time));
				}
				else if(time==0)
				{
					m_source.volume = sourceVolume * categoryVolume ;
				}
			}

			/// <summary>
			/// Linear ramp measured with Time.fixedUnscaledTime; timeRate falls from 1 to 0.
			/// Example: start 0.2, target 1.0, time 2; with 1.5 s left timeRate = 0.75 and volume =
			/// 0.2 + 0.8 × 0.25 = 0.4. At or past the end the exact target is written and the wait
			/// ends.
			/// </summary>
			IEnumerator VolumeUpdate(float volume,float time)
			{
				float endTime = Time.fixedUnscaledTime + time;
				float timeRate = 0.0f;
				float startVolume = m_source.volume;
				float diffVolume = volume - m_source.volume;

				yield return new WaitWhile
				(
					()=>
					{
						timeRate = (float)(endTime - Time.fixedUnscaledTime) / time;

						if(timeRate<=0.0f)
						{
							m_source.volume = volume;
							return false;
						}
						else
						{
							m_source.volume = startVolume+( diffVolume * (1.0f - timeRate));
						}

						return true;
					}
				);
			}

            public float GetPitch()
            {
                return m_source.pitch;
            }

			/// <summary>
			/// A positive time ramps the pitch in PitchUpdate; zero or a negative time sets it at
			/// once.
			/// </summary>
			public void SetPitch(float pitch, float time = 0f)
			{
				if( 0 < time )
				{
					StartCoroutine( PitchUpdate( pitch, time ) );
				}
				else
				{
					m_source.pitch = pitch;
				}
			}

			/// <summary>
			/// Same ramp shape as VolumeUpdate. Example: from 0 to 200 over 1 s; with 0.25 s left
			/// timeRate is 0.25 and pitch = 0 + 200 × 0.75 = 150.
			/// </summary>
			IEnumerator PitchUpdate( float pitch, float time )
			{
				float endTime = Time.fixedUnscaledTime + time;
				float timeRate = 0.0f;
				float startPitch = m_source.pitch;
				float diffPitch = pitch - m_source.pitch;

				yield return new WaitWhile(
					()=>
					{
						timeRate = (float)(endTime - Time.fixedUnscaledTime) / time;

						if(timeRate <= 0.0f)
						{
							m_source.pitch = pitch;
							return false;
						}
						else
						{
							m_source.pitch = startPitch + (diffPitch * (1.0f - timeRate));
						}

						return true;
					}
				);
			}

			public void SetAisac(string controlName, float value, float time = 0.0f )
			{
				// An immediate AISAC set also updates m_aisacValue. A later ramp then starts
				// from the last set or ramped value.
				if(time==0.0f)
				{
					m_source.SetAisacControl(controlName,value);
					m_aisacValue = value;
				}
				else
				{
					StartCoroutine(AisacUpdate(controlName,value,time));
				}
			}

			IEnumerator AisacUpdate(string controlName, float value ,float time)
			{
				float endTime = Time.fixedUnscaledTime + time;
				float timeRate = 0.0f;
				// The start point is the last value set or reached by a ramp, not the source's
				// current control value.
				float startValue = m_aisacValue;
				float diffValue = value - m_aisacValue;

				yield return new WaitWhile(
					()=>
					{
						// Example: last value 0.2, target 0.6 over 2 s; with 1 s left timeRate is
						// 0.5 and the control gets 0.2 + 0.4 × 0.5 = 0.4. m_aisacValue changes
						// only at the end, so a ramp cut short by StopAllCoroutines leaves it at
						// the old value.
						timeRate = (float)(endTime - Time.fixedUnscaledTime) / time;

						if(timeRate <= 0.0f)
						{
							m_source.SetAisacControl(controlName,value);
							m_aisacValue = value;
							return false;
						}
						else
						{
							m_source.SetAisacControl(controlName,startValue + (diffValue * (1.0f - timeRate)));
						}

						return true;
					}
				);
			}

			/// <summary>
			/// The source time in milliseconds is returned in seconds, e.g. 2500 becomes 2.5.
			/// </summary>
			public float GetTime()
			{
				return m_source.time / 1000f;
			}

			/// <summary>
			/// Seeking restarts the cue: the start time is set in milliseconds (12.5 s → 12500), a
			/// playing player is stopped, and a new playback is made, prepared and paused if the
			/// player was paused, started otherwise. The playback id changes, so the caller has to
			/// keep the returned one.
			/// </summary>
			public uint SetTime(float time)
			{
				bool isPlayerPaused = m_source.player.IsPaused();

				m_source.player.SetStartTime((long)(time * 1000f));

				if (m_source.player.GetStatus() == CriAtomExPlayer.Status.Playing)
				{
					m_source.player.Stop();
				}

				if(isPlayerPaused)
				{
					m_playback = m_source.player.Prepare();
					m_playback.Pause();
				}
				else
				{
					m_playback = m_source.player.Start();
				}

                return m_playback.id;
            }

			public float GetLength()
			{
				return m_cueInfo.length / 1000f;
			}

			public uint GetPlaybackID()
			{
				return m_playback.id;
			}

			/// <summary>
			/// Id 0 means no playback has been made yet; it is reported as Removed without asking
			/// the playback.
			/// </summary>
			public CriAtomExPlayback.Status GetStatus()
			{
				if(m_playback.id == 0)
				{
					return CriAtomExPlayback.Status.Removed;
				}

				return m_playback.GetStatus();
			}

			/// <summary>
			/// With isUpdatable a fading-out player does not count, so GetPlayer with checkPlaying
			/// skips it and PlayWithSelector starts the cue on another player instead of
			/// relabelling one that is stopping.
			/// </summary>
			public bool IsPlaying(bool isUpdatable = false)
			{
				if(isUpdatable)
				{
					return m_playback.status==CriAtomExPlayback.Status.Playing&&(!m_isFadeOutProgress);
				}

				return m_playback.status==CriAtomExPlayback.Status.Playing;
			}

			/// <summary>
			/// Free only when the playback is Removed and no fade-out is pending; GetFreePlayer
			/// takes the first player for which this holds.
			/// </summary>
			public bool IsFinished()
			{
				return (m_playback.status == CriAtomExPlayback.Status.Removed) && (!m_isFadeOutProgress);
			}

			public void Awake()
			{
				Category = SoundCategory.BGM;
				SheetName = "BGM";
			}

			/// <summary>
			/// The source component is added here, after Awake, and a fader is attached to its
			/// player before any Prepare or Stop sets fade-in or fade-out times.
			/// </summary>
			protected void Start()
			{
				m_source = gameObject.AddComponent<CriAtomSource>();
				m_source.player.AttachFader();
				m_source.cueSheet = m_sheetName;
			}

			/// <summary>
			/// Each callback fires once: the start callback on the first frame the playback reads
			/// Playing, the stop callback on the first frame it reads Removed, and each is cleared
			/// after its call.
			/// </summary>
			protected void Update()
			{
                if(null != m_playStartDelegate)
                {
					if(CriAtomExPlayback.Status.Playing == m_playback.status)
					{
						m_playStartDelegate();
						m_playStartDelegate = null;
					}
                }

                if(null != m_playStopDelegate)
                {
					if(CriAtomExPlayback.Status.Removed == m_playback.status)
					{
						m_playStopDelegate();
						m_playStopDelegate = null;
					}
                }
			}
		}

		// 環境音の再生（ゲーム関連の再生のためBGMにいれる）
		private class EnvPlayer : SoundPlayer
		{
			public EnvPlayer() : base(){}

			public void Awake ()
			{
				Category = SoundCategory.ENV;
				SheetName = "ENV";
			}
		}

		// イントロとメインのBGMの再生
		private class MusicPlayer : SoundInfo, ISoundPlayer
		{
			/// <summary>
			/// Volume and pitch are set on this player and applied to the current playback with
			/// m_player.Update(m_playback), while the cue itself is prepared, started and stopped
			/// through m_source.player.
			/// </summary>
			private CriAtomExPlayer m_player;
			/// <summary>
			/// Last pitch and volume written to m_player; the ramps start from these values, not
			/// from what the playback reports.
			/// </summary>
			private float m_playerPitch;
			private float m_playerVolume;

			public MusicPlayer() : base(){}

			/// <summary>
			/// 変数初期化
			/// </summary>
			public uint Prepare(string cueName, string sheetName, int blockId=-1, float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float sourceVolume = 1f,float categoryVolume = 1f, float pitch = 0.0f, bool onPlay=false, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
			{
				// Besides the seek, fade-in and pitch settings shared with BGMPlayer, the source
				// is pointed at the sheet before the cue is set.
				var acb = CriAtom.GetAcb( sheetName );
				SetVolume(sourceVolume, categoryVolume, 0.0f);
				m_source.cueSheet = sheetName;
				m_source.player.SetCue( acb, cueName );

				m_cueName = cueName;

				if(blockId > -1)
				{
					m_source.player.SetFirstBlockIndex(blockId);
				}
				else
				{
					m_source.player.SetStartTime((long)(startTime * 1000f));
				}

				m_source.player.SetFadeInTime((int)(fadeTime*1000));
				m_source.player.SetFadeInStartOffset((int)(delayTime*1000));
				m_source.player.SetPitch(pitch);
				m_playback = m_source.player.Prepare();
				m_playStartDelegate = startCallback;
				m_playStopDelegate = stopCallback;
				m_isPlayToTheLast = false;

				if(onPlay)
				{
					return Play(cueName,sheetName,-1,0.0f,0.0f,0.0f,sourceVolume,categoryVolume,0.0f);
				}
				else
				{
					return m_playback.id;
				}
			}

			/// <summary>
			/// サウンド再生
			/// </summary>
			public uint Play(string cueName, string sheetName, int blockId=-1, float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float sourceVolume = 1f, float categoryVolume = 1f, float pitch = 0.0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
			{
				// A removed playback is prepared again from the start and fadeTime goes to _Play,
				// which fades in with a volume ramp rather than the player's fade-in time. A block
				// index on a playing cue switches blocks in place.
				if(blockId == -1)
				{
					if(m_playback.status == CriAtomExPlayback.Status.Removed)
					{
						Prepare(cueName,sheetName,-1,0.0f,0.0f,0.0f,sourceVolume,categoryVolume,0.0f,false,null,null);
					}

					if(m_playback.status == CriAtomExPlayback.Status.Prep)
					{
						StartCoroutine(_Play( cueName, fadeTime ));
					}
				}
				else
				{
					if(m_playback.GetStatus() == CriAtomExPlayback.Status.Playing)
                    {
						m_playback.SetNextBlockIndex(blockId);
					}
					else
					{
						if(m_playback.status == CriAtomExPlayback.Status.Removed)
						{
							Prepare(cueName,sheetName,blockId,0.0f,0.0f,0.0f,sourceVolume,categoryVolume,0.0f,false,null,null);
						}

						if(m_playback.status == CriAtomExPlayback.Status.Prep)
						{
							StartCoroutine(_Play( cueName, fadeTime ));
						}
					}
				}

				return m_playback.id;
			}

			/// <summary>
			/// m_player gets a fader, looping off and start time 0; m_playerVolume starts at 0, so
			/// GetVolume reads 0 until SetVolume runs.
			/// </summary>
			public void Awake()
			{
				Category = SoundCategory.MUSIC;
				SheetName = "MUSIC";

				m_player = new CriAtomExPlayer(true);
				m_player.AttachFader();
				m_player.Loop( false );
				m_player.SetStartTime( 0 );
				m_playerVolume = 0f;
			}

			public float GetSourceVolume()
			{
				return m_sourceVolume;
			}

			public float GetVolume()
			{
				return m_playerVolume;
			}

			/// <summary>
			/// The new level reaches the playback only while it is Playing; in other states it is
			/// just stored on m_player and in m_playerVolume.
			/// </summary>
			public void SetVolume(float sourceVolume, float categoryVolume, float time = 0f)
			{
				m_sourceVolume = sourceVolume;

				if(0<time)
				{
					StartCoroutine(VolumeUpdate(sourceVolume * categoryVolume,time));
				}
				else if(time==0)
				{
					m_player.SetVolume( sourceVolume * categoryVolume );
					m_playerVolume = sourceVolume * categoryVolume;

					if(m_playback.GetStatus() == CriAtomExPlayback.Status.Playing)
					{
						m_player.Update( m_playback );
					}
				}
			}

			/// <summary>
			/// Same ramp as BGMPlayer.VolumeUpdate but on m_playerVolume, written to m_player each
			/// frame and pushed to the playback on frames it is Playing.
			/// </summary>
			IEnumerator VolumeUpdate(float volume,float time)
			{
				float endTime = Time.fixedUnscaledTime + time;
				float timeRate = 0.0f;
				float startVolume = m_playerVolume;
				float diffVolume = volume - m_playerVolume;

				yield return new WaitWhile
				(
					()=>
					{
						timeRate = (float)(endTime - Time.fixedUnscaledTime) / time;

						if(timeRate<=0.0f)
						{
							m_playerVolume = volume;
							m_player.SetVolume( m_playerVolume );

							if(m_playback.GetStatus() == CriAtomExPlayback.Status.Playing)
							{
								m_player.Update( m_playback );
							}
							return false;
						}
						else
						{
							m_playerVolume = startVolume + ( diffVolume * (1.0f - timeRate) );
							m_player.SetVolume( m_playerVolume );

							if(m_playback.GetStatus() == CriAtomExPlayback.Status.Playing)
							{
								m_player.Update( m_playback );
							}
						}

						return true;
					}
				);
			}

			public float GetPitch()
			{
				return m_playerPitch;
			}

			public void SetPitch(float pitch, float time = 0f)
			{
				if( 0 < time )
				{
					StartCoroutine(PitchUpdate(pitch, time));
				}
				else
				{
					m_player.SetPitch( pitch );
					m_playerPitch = pitch;

					if( m_playback.GetStatus() == CriAtomExPlayback.Status.Playing )
					{
						m_player.Update( m_playback );
					}
				}
			}

			/// <summary>
			/// Same ramp for pitch, starting from m_playerPitch and pushed to the playback only
			/// while it is Playing.
			/// </summary>
			IEnumerator PitchUpdate( float pitch, float time )
			{
				float endTime = Time.fixedUnscaledTime + time;
				float timeRate = 0.0f;
				float startPitch = m_playerPitch;
				float diffPitch = pitch - m_playerPitch;

				yield return new WaitWhile(
					()=>
					{
						timeRate = (float)(endTime - Time.fixedUnscaledTime) / time;

						if(timeRate <= 0.0f)
						{
							m_playerPitch = pitch;
							m_player.SetPitch( m_playerPitch );
							if( m_playback.GetStatus() == CriAtomExPlayback.Status.Playing )
							{
								m_player.Update( m_playback );
							}
							return false;
						}
						else
						{
							m_playerPitch = startPitch + ( diffPitch * (1.0f - timeRate) );
							m_player.SetPitch( m_playerPitch );
							if( m_playback.GetStatus() == CriAtomExPlayback.Status.Playing )
							{
								m_player.Update( m_playback );
							}
						}

						return true;
					}
				);
			}

			/// <summary>
			/// AISAC goes through m_source, not m_player, with the same immediate-or-ramp rule and
			/// m_aisacValue start point as BGMPlayer.
			/// </summary>
			public void SetAisac(string controlName, float value, float time = 0.0f )
			{
				if(time==0.0f)
				{
					m_source.SetAisacControl(controlName,value);
					m_aisacValue = value;
				}
				else
				{
					StartCoroutine(AisacUpdate(controlName,value,time));
				}
			}

			IEnumerator AisacUpdate(string controlName, float value ,float time)
			{
				float endTime =  Time.fixedUnscaledTime + time;
				float timeRate = 0.0f;
				float startValue = m_aisacValue;
				float diffValue = value - m_aisacValue;

				yield return new WaitWhile(
					()=>
					{
						timeRate = (float)(endTime -  Time.fixedUnscaledTime) / time;

						if(timeRate <= 0.0f)
						{
							m_source.SetAisacControl(controlName,value);
							m_aisacValue = value;
							return false;
						}
						else
						{
							m_source.SetAisacControl(controlName,startValue + (diffValue * (1.0f - timeRate)));
						}

						return true;
					}
				);
			}

			/// <summary>
			/// Prep or any unlisted status reads 0, Playing reads the audio-synced time in seconds,
			/// and Removed reads the cue length, e.g. 180000 ms gives 180, so a finished cue
			/// reports its end.
			/// </summary>
			public float GetTime()
			{
				switch (m_playback.status) {
				case CriAtomExPlayback.Status.Prep:
				default:
					return 0.0f;
				case CriAtomExPlayback.Status.Playing:
					//=音声再生により正確性の高いプレイヤー内時間情報を更新して返す。音遅延もあり。
					return (float)m_playback.timeSyncedWithAudio/1000;
				case CriAtomExPlayback.Status.Removed:
					return m_cueInfo.length / 1000f;
				}
			}

			/// <summary>
			/// Same restart-to-seek as BGMPlayer.SetTime; the returned playback id replaces the
			/// stored one.
			/// </summary>
			public uint SetTime(float time)
			{
				bool isPlayerPaused = m_source.player.IsPaused();

				m_source.player.SetStartTime((long)(time * 1000f));

				if (m_source.player.GetStatus() == CriAtomExPlayer.Status.Playing)
				{
					m_source.player.Stop();
				}

				if(isPlayerPaused)
				{
					m_playback = m_source.player.Prepare();
					m_playback.Pause();
				}
				else
				{
					m_playback = m_source.player.Start();
				}

                return m_playback.id;
            }

			public float GetLength()
			{
				return m_cueInfo.length / 1000f;
			}

			public uint GetPlaybackID()
			{
				return m_playback.id;
			}

			public CriAtomExPlayback.Status GetStatus()
			{
				if(m_playback.id == 0)
				{
					return CriAtomExPlayback.Status.Removed;
				}

				return m_playback.GetStatus();
			}

			public bool IsPlaying(bool isUpdatable = false)
			{
				return m_playback.status==CriAtomExPlayback.Status.Playing;
			}

			/// <summary>
			/// Free as soon as the playback is Removed, without the fade-out wait BGMPlayer has.
			/// </summary>
			public bool IsFinished()
			{
				return m_playback.status == CriAtomExPlayback.Status.Removed;
			}

			///filename:サウンド名,fadeTime:フェードインタイム
			IEnumerator _Play( string cueName, float fadeTime = 0f )
			{
				// Waits out Prep like BGMPlayer._Play. Without a fade the playback is resumed as
				// prepared; with one the level goes to 0 before the resume and ramps back.
				// Example: m_playerVolume 0.8, fadeTime 2 gives 0 at resume, 0.4 after 1 s and 0.8
				// at 2 s.
				yield return new WaitWhile
				(
					()=>
					{
						if(m_playback.status == CriAtomExPlayback.Status.Prep)
						{
							return true;
						}

						if(m_playback.status == CriAtomExPlayback.Status.Playing)
						{
							if(fadeTime==0.0f)
							{
								m_playback.Resume(CriAtomEx.ResumeMode.PreparedPlayback);
							}
							else
							{
								// With a fade-in, the volume is set to 0 and pushed to the
								// playback before resuming. The ramp then runs back to the
								// prepared source and category volume.
								float targetVolume = m_playerVolume;
								m_playerVolume = 0f;
								m_player.SetVolume( m_playerVolume );
								m_player.Update( m_playback );
								m_playback.Resume(CriAtomEx.ResumeMode.PreparedPlayback);
								StartCoroutine(VolumeUpdate(targetVolume,fadeTime));
							}
							return false;

						}

						Debug.Log("error");
						return false;
					}
				);
			}

			IEnumerator _Play( int cueID, float fadeTime = 0f )
			{
				yield return new WaitWhile
				(
					()=>
					{
						if(m_playback.status == CriAtomExPlayback.Status.Prep)
						{
							return true;
						}

						if(m_playback.status == CriAtomExPlayback.Status.Playing)
						{
							if(fadeTime==0.0f)
							{
								m_playback.Resume(CriAtomEx.ResumeMode.PreparedPlayback);
							}
							else
							{
								SetVolume(0f,1.0f,0.0f);
								m_player.Update( m_playback );
								m_playback.Resume(CriAtomEx.ResumeMode.PreparedPlayback);
								StartCoroutine(VolumeUpdate(1.0f,fadeTime));
							}
							return false;

						}

						Debug.Log("error");
						return false;
					}
				);
			}

			// fadeTime == -1 : 通常フェード(デフォルト値)
			// fadeTime == 0 : Cueに設定されたフェード無視して直ぐ切れる
			public void Stop(float fadeTime = -1f)
			{
				// Same SetPlayToTheLast guard as BGMPlayer. -1 leaves the fade to the cue, 0 stops
				// at once with Stop(true), other values fade over that many seconds; no coroutine
				// watches the stop, and IsFinished just waits for Removed.
				if(m_isPlayToTheLast)
				{
					return;
				}

				if(fadeTime==-1f)
				{
					m_source.player.SetFadeOutTime(-1);
					m_source.player.Stop(false);
					m_isPlayToTheLast = false;
				}
				else
				{
					m_source.player.SetFadeOutTime((int)(fadeTime*1000));
					m_source.player.Stop(fadeTime==0f? true : false);
					m_isPlayToTheLast = false;
				}
			}

			/// <summary>
			/// Returns early when the source or its player is null; otherwise stops the same way as
			/// BGMPlayer.ForceStop.
			/// </summary>
			public void ForceStop(float fadeTime = -1f)
			{
				if(m_source == null || m_source.player == null) {
					return;
				}

				if(m_source.IsPaused())
				{
					m_source.Pause(false);
				}

				m_source.Stop();
				m_source.player.ResetParameters();

				m_isFadeOutProgress = false;
				m_isPlayToTheLast = false;
				StopAllCoroutines();
			}


			public void SetPlayToTheLast()
			{
				if(IsPlaying(false))
				{
					m_isPlayToTheLast = true;
				}
			}

			/// <summary>
			/// Only the playback is paused; the source is left as it is, and Resume undoes just
			/// this pause.
			/// </summary>
			public void Pause(bool prep=false)
			{
				m_playback.Pause(true);
			}

			public void Resume()
			{
				m_playback.Pause(false);
			}
		}

		/// <summary>
		/// SE再生用
		/// </summary>
		private class SEPlayer : SoundPlayer    // SE再生用
		{
			public SEPlayer() : base() {}

			void Awake()
			{
				Category = SoundCategory.SE;
				SheetName = "SE";
			}

			/// <summary>
			/// The low-latency voice pool flag is set after the base start-up, and Play sets it
			/// again before each play.
			/// </summary>
			protected void Start()
			{
				base.Start();
				m_source.androidUseLowLatencyVoicePool = true;
			}

			///filename:サウンド名,blockId:ブロックID
			public uint Play(string cueName, string sheetName, int blockId = -1, float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float sourceVolume = 1f, float categoryVolume = 1f, float pitch = 0.0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
			{
				m_source.androidUseLowLatencyVoicePool = true;
				return base.Play(cueName, sheetName, blockId, startTime, fadeTime, delayTime, sourceVolume, categoryVolume, pitch, startCallback, stopCallback);
			}
		}

		/// <summary>
		/// Voice再生用
		/// </summary>
		private class VoicePlayer : SoundPlayer    // Voice再生用
		{
			public VoicePlayer() : base(){}


			public void Awake()
			{
				Category = SoundCategory.VOICE;
				SheetName = "VOICE";
			}
		}
#endregion
		
#region 定数（コードで変更できる定数）
		/// <summary>
		/// Sum of the three delays below, in seconds, rebuilt whenever one of them is set, e.g. 0 +
		/// 0.05 + 0.1 = 0.15. BGM GetTime and SetTime shift by it.
		/// </summary>
		private static float musicOffsetTime = 0.0f;		// 音楽再生時に指定する時間差
		private static float adxDelayTime 	= 0.0f;		// ADXのレイテンシー
		private static float serverDelayTime = 0.0f;		// サーバーとの通信レイテンシー(タップタイミング用)
		private static float userDelayTime 	= 0.0f;		// ユーザーの反応誤差
#endregion

#region パブリック変数

#endregion

#region プライベート変数
		/// <summary>
		/// Set only when LatencyEstimator finishes and cleared in OnDestroy; IsAvailable refuses
		/// Stop, SetVolume, Mute and the other checked calls while it is false.
		/// </summary>
		static bool isInitialized = false;					// 初期化済みか
		CriAtom m_atom;										// CriAtom
		
		static SoundMode m_currentSoundMode;	// サウンドのモード

		// プレイヤー格納用
		List<List<ISoundPlayer>> players = new List<List<ISoundPlayer>>();
		/// <summary>
		/// One level per category, indexed like players and filled with 1 in Awake; it multiplies
		/// each cue's own volume at play time and whenever a category volume changes.
		/// </summary>
		List<float> categoryVolumes = new List<float>();
#endregion


		[SerializeField]
		protected SoundLoader m_loader = null;				// サウンドローダー

		[SerializeField]
		protected SoundDownloader m_downloader = null;		// サウンドダウンローダー

		[SerializeField]
		private SoundSet	m_soundSet = null;					// サウンド設定シート

		private List<string> m_loadQueList = new List<string>();// ロードキュー
		/// <summary>
		/// Set for the length of a Download call and its download work, and cleared when that ends
		/// or when no download is needed; IsDownloading ORs it with the downloader's own state.
		/// </summary>
		private bool m_isDownloading = false;					// ダウンロード進行度取得用
		/// <summary>
		/// Sheets unloaded so they can be downloaded again; DownloadFinish loads them back after
		/// the downloads end.
		/// </summary>
		private List<string> m_reloadSheetName = new List<string>();// ダウンロード時にリロードするシート名

		// オフセット値関係（おそらくコメントとしてはこっちが正しい）
		// AWBの違いやハードの遅延などの総称    => ADXLatencyChecker
		// 楽曲とサーバー通信のが時間差　          => ServerLatencyChecker
		// 楽曲と操作の際に生じるユーザー個人のズレ => 設定値（付与する際は譜面を送る際に直接渡す必要がある）


		//==========================================================================
		// サウンドプロパティ系
		//==========================================================================

		public static bool IsInitialized
		{
			get { return isInitialized; }
		}

		/// <summary>
		/// システム上の遅延を返す
		/// </summary>
        public static float SystemDelayTime
        {
			get { return adxDelayTime; }
		}

		/// <summary>
		/// サーバー通信の遅延を返す
		/// </summary>
		public static float ServerDelayTime
		{
			get{ return serverDelayTime; }
			set
			{
				serverDelayTime = value;
				// Each setter rebuilds the total from all three parts, so the order in which they
				// are set doesn't matter.
				musicOffsetTime = adxDelayTime + serverDelayTime + userDelayTime;
			}
		}

		/// <summary>
		/// ユーザーの反応の遅延を返す
		/// </summary>
		public static float UserDelayTime
		{
			get{ return userDelayTime; }
			set
			{
				userDelayTime = value;
				musicOffsetTime = adxDelayTime + serverDelayTime + userDelayTime;
			}
		}

		public static float OffsetTime {
			get{ return musicOffsetTime; }
		}


		//==========================================================================
		// カテゴリ指定の外部から使いやすい関数群
		//==========================================================================
		public static PlayInfo PlayBgm(string cueName, int blockId=-1, float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float volume = 1f, float pitch = 0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
		{
			// Any exception from the lookup or the play is swallowed and null returned, so callers
			// must check the result; the other Play helpers let exceptions through.
			PlayInfo result = null;
			try
			{
				result = Play(SoundCategory.BGM, cueName,blockId,startTime, fadeTime, delayTime, volume, pitch, startCallback, stopCallback);
			}
			catch(Exception)
			{
			}
			return result;
		}

		public static PlayInfo PlayBGMWithSelector(string cueName,string selectorName, string selectorLabel,float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float volume = 1f, float pitch = 0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
		{
			PlayInfo result = null;
			try
			{
				result = PlayWithSelector(SoundCategory.BGM,cueName,selectorName,selectorLabel,startTime, fadeTime, delayTime, volume, pitch, startCallback, stopCallback);
			}
			catch(Exception)
			{
			}
			return result;
		}

		public static PlayInfo PlayEnv(string cueName,float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float volume = 1f, float pitch = 0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
		{
			// Plays on the SE pool and tags the result as SE, so later calls with this PlayInfo
			// search the SE players.
			return Play(SoundCategory.SE,cueName,-1,startTime, fadeTime, delayTime, volume, pitch, startCallback, stopCallback);
		}

		public static PlayInfo PlayMusic(string cueName,float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float volume = 1f, float pitch = 0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
		{
			return Play(SoundCategory.MUSIC,cueName,-1,startTime, fadeTime, 0f, volume, pitch, startCallback, stopCallback);
		}

		public static PlayInfo PlaySe(string cueName,float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float volume = 1f, float pitch = 0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
		{
			return Play(SoundCategory.SE,cueName,-1,startTime, fadeTime, delayTime, volume, pitch, startCallback, stopCallback);
		}

		public static PlayInfo PlayVoice(string cueName,float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float volume = 1f, float pitch = 0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
		{
			return Play(SoundCategory.VOICE,cueName,-1,startTime, fadeTime, delayTime, volume, pitch, startCallback, stopCallback);
		}




		//==========================================================================
		// サウンド再生
		//==========================================================================
		public static PlayInfo Play(
				SoundCategory category
				,string cueName
				,int blockId = -1
				,float startTime = 0f
				,float fadeTime = 0f
				,float delayTime = 0f
				,float volume = 1f
				,float pitch = 0f
				,SoundPlayerDelegate startCallback = null
				,SoundPlayerDelegate stopCallback = null
				)
		{
			// The sheet is found from loaded cue sheets by cue name, and the final level is the
			// given volume times the category volume, e.g. 0.5 × 0.8 = 0.4.
			PlayInfo result = new PlayInfo();
			result.category = category;
			result.cueName = cueName;

			string sheetName = GetSheetName(category,cueName);

			if(result.category == SoundCategory.BGM)
			{
				// For BGM with a block index, a player already holding this cue name is reused
				// whatever its state, so a running cue moves to the new block; only when none
				// holds it is a free player taken.
				if(0<=blockId)
				{
					ISoundPlayer player = GetPlayer(result.category,cueName);

					if(player == null)
					{
						player = (BGMPlayer)GetFreePlayer(result.category);
						result.instanceId = player.Play(cueName,sheetName,blockId,startTime, fadeTime, delayTime, volume, GetVolume(result.category), pitch, startCallback, stopCallback);
					}
					else
					{
						result.instanceId = player.Play(cueName,sheetName,blockId,startTime, fadeTime, delayTime, volume, GetVolume(result.category), pitch, startCallback, stopCallback);
					}
				}
				else
				{
					// Without a block index BGM always takes a free player, so two calls with the
					// same cue play it on two players.
					BGMPlayer player = (BGMPlayer)GetFreePlayer(result.category);
					result.instanceId = player.Play(cueName,sheetName,-1,startTime, fadeTime, delayTime, volume, GetVolume(result.category), pitch, startCallback, stopCallback);
				}
			}
			else
			{
				// Other categories take a free player after ENV is mapped to SE; when all are busy
				// the first one in the pool is handed the new cue without being stopped first.
				ISoundPlayer player = GetFreePlayer(result.category);
				result.instanceId = player.Play(cueName,sheetName,-1,startTime, fadeTime, delayTime, volume, GetVolume(result.category), pitch, startCallback, stopCallback);
			}

			return result;
		}

		// 演奏の必要はないが、鳴らすための準備はしたい場合
		//変数初期化
		public static PlayInfo Prepare(
				string label
				,float startTime = 0f
				,float volume = 1f
				,float pitch = 0f
				,SoundPlayerDelegate startCallback = null
				,SoundPlayerDelegate stopCallback = null
			)
		{
			// Prepares a BGM cue on a free player without starting it; cueId holds the label's
			// hash and instanceId the prepared playback's id.
			PlayInfo playInfo = new PlayInfo();
			playInfo.category = SoundCategory.BGM;
			playInfo.cueId = label.GetHashCode();
			BGMPlayer player = (BGMPlayer)GetFreePlayer(playInfo.category);


			string sheetName = GetSheetName(SoundCategory.BGM,label);
			playInfo.instanceId = player.Prepare(label,sheetName,-1,startTime, 0.0f, 0.0f,volume,GetVolume(playInfo.category),pitch,false,startCallback,stopCallback);

			return playInfo;
		}

		//セレクター対応用
		private static PlayInfo PlayWithSelector(
				SoundCategory category
				,string cueName
				,string selectorName
				,string selectorLabel
				,float startTime = 0f
				,float fadeTime = 0f
				,float delayTime = 0f
				,float volume = 1f
				,float pitch = 0f
				,SoundPlayerDelegate startCallback = null
				,SoundPlayerDelegate stopCallback = null
				)
		{
			// For BGM, a player already playing this cue and not fading out is reused so only its
			// selector label changes; otherwise a free player prepares and starts it. Other
			// categories ignore the selector and play normally.
			PlayInfo result = new PlayInfo();
			result.category = category;
			result.cueName = cueName;

			string sheetName = GetSheetName(category,cueName);

			if(result.category == SoundCategory.BGM)
			{
				BGMPlayer player = (BGMPlayer)GetPlayer(result.category,cueName,true);
				if(player==null)
				{
					player = (BGMPlayer)GetFreePlayer(result.category);
				}
				result.instanceId = player.PlayWithSelector(cueName,sheetName, selectorName, selectorLabel,startTime, fadeTime, delayTime, volume, GetVolume(result.category), pitch, startCallback, stopCallback);
			}
			else
			{
				ISoundPlayer player = GetFreePlayer(result.category);
				result.instanceId = player.Play(cueName,sheetName,-1,startTime, fadeTime, delayTime, volume, GetVolume(result.category), pitch, startCallback, stopCallback);
			}

			return result;
		}

		// 演奏の必要はないが、鳴らすための準備はしたい場合
		//変数初期化
		private static PlayInfo PrepareWithSelector(
				string label
				,string selectorName
				,string selectorLabel
				,float startTime = 0f
				,float volume = 1f
				,float pitch = 0f
				,SoundPlayerDelegate startCallback = null
				,SoundPlayerDelegate stopCallback = null
			)
		{
			PlayInfo playInfo = new PlayInfo();
			playInfo.category = SoundCategory.BGM;
			playInfo.cueId = label.GetHashCode();
			BGMPlayer player = (BGMPlayer)GetFreePlayer(playInfo.category);


			string sheetName = GetSheetName(SoundCategory.BGM,label);
			playInfo.instanceId = player.PrepareWithSelector(label,sheetName,selectorName,selectorLabel,startTime, 0.0f, 0.0f,volume,GetVolume(playInfo.category),pitch,false,startCallback,stopCallback);

			return playInfo;
		}



		//==========================================================================
		// サウンド停止
		//==========================================================================
		/// <summary> 全システムボイスの出力を一時停止に設定する(ポーズ等) </summary>
		public static void Pause()
		{
			// Every pool is walked, idle players included; each player's own Pause decides from
			// its status what to pause.
			List<List<ISoundPlayer>> playerPtr = Instance.players;
			for(int i = 0 ; i < playerPtr.Count ; i++)
			{
				for(int j = 0 ; j < playerPtr[i].Count ; j++)
				{
					playerPtr[i][j].Pause(false);
				}
			}
		}

		/// <summary> 指定されたシステムボイスの出力を一時停止に設定する。 </summary>
		public static void Pause (PlayInfo info)
		{
			// Lookup is by playback id, so a PlayInfo holding an old id finds no player and the
			// call does nothing.
			ISoundPlayer player = GetPlayer(info);

			if(player!=null)
			{
				player.Pause(true);
			}
		}

		/// <summary> 指定されたシステムボイスの出力を一時停止に設定する。 </summary>
		public static void Pause (SoundCategory category)
		{
			// ENV is mapped to SE, so this pauses the whole SE pool, whatever sheet each player
			// uses.
			category = TranslateSoundCategory(category);
			List<List<ISoundPlayer>> playerPtr = Instance.players;
			for (int i = 0; i < playerPtr[(int)category].Count; i++)
			{
				playerPtr[(int)category][i].Pause(false);
			}
		}

		/// <summary> 全システムボイスの出力を一時停止を解除する(ポーズ等) </summary>
		public static void Resume()
		{
			List<List<ISoundPlayer>> playerPtr = Instance.players;
			for(int i = 0 ; i < playerPtr.Count ; i++)
			{
				for(int j = 0 ; j < playerPtr[i].Count ; j++)
				{
					playerPtr[i][j].Resume();
				}
			}
		}

		/// <summary> 指定されたシステムボイスの一時停止を解除する。 </summary>
		public static void Resume (PlayInfo info)
		{
			ISoundPlayer player = GetPlayer(info);

			if(player!=null)
			{
				player.Resume();
			}
		}

		/// <summary> 指定されたシステムボイスの一時停止を解除する。 </summary>
		public static void Resume (SoundCategory category)
		{
			category = TranslateSoundCategory(category);
			List<List<ISoundPlayer>> playerPtr = Instance.players;
			for (int i = 0; i < playerPtr[(int)category].Count; i++)
			{
				playerPtr[(int)category][i].Resume();
			}
		}

		/// <summary> 全システムボイスの出力を停止する(画面遷移時等) </summary>
		public static void Stop(float fadeTime = -1f)
		{
			// Does nothing until the latency estimate has finished; the default -1 lets each cue
			// use its own fade-out.
			if(!IsAvailable(SoundCategory.Max))
			{
				return;
			}

			List<List<ISoundPlayer>> playerPtr = Instance.players;
			for(int i = 0 ; i < playerPtr.Count ; i++)
			{
				for(int j = 0 ; j < playerPtr[i].Count ; j++)
				{
					playerPtr[i][j].Stop(fadeTime);
				}
			}
		}

		/// <summary> 全システムボイスの出力を一時停止に設定する(画面遷移時等) </summary>
		public static void ForceStop(float fadeTime = -1f)
		{
			// Unlike Stop, every player is stopped straight away, including those marked by
			// SetPlayToTheLast.
			if(!IsAvailable(SoundCategory.Max))
			{
				return;
			}

			List<List<ISoundPlayer>> playerPtr = Instance.players;
			for(int i = 0 ; i < playerPtr.Count ; i++)
			{
				for(int j = 0 ; j < playerPtr[i].Count ; j++)
				{
					playerPtr[i][j].ForceStop(fadeTime);
				}
			}
		}

		/// <summary> 指定されたシステムボイスの出力を停止する。 </summary>
		public static void Stop(PlayInfo info, float fadeTime = -1f)
		{
			// A null PlayInfo or one with category Max is ignored; availability is then checked
			// with the category taken from the cue name's prefix.
			if(info==null || info.category == SoundCategory.Max)
			{
				return;
			}

			if(!IsAvailable(info.cueName))
			{
				return;
			}

			ISoundPlayer player = GetPlayer(info);
			if(player != null)
			{
				player.Stop(fadeTime);
			}
		}

		/// <summary> 指定されたシステムボイスの出力を停止する。 </summary>
		public static void Stop (SoundCategory category, float fadeTime = -1f)
		{
			if( !IsAvailable( category ) )
			{
				return;
			}

			category = TranslateSoundCategory(category);

			List<List<ISoundPlayer>> playerPtr = Instance.players;
			List<ISoundPlayer> playersOfCategory = playerPtr[(int)category];

			// Null slots are skipped; each player applies its own fade and SetPlayToTheLast rules.
			for (int i = 0; i < playersOfCategory.Count; i++)
			{
				ISoundPlayer player = playersOfCategory[i];

				if(player == null)
				{
					continue;
				}

				player.Stop(fadeTime);
			}
		}

		/// <summary>指定されたシステムボイスの出力を停止する。 </summary>
		static void Stop (string cueSheetName, float fadeTime = -1f)
		{
			// Only players whose SheetName equals the given name are stopped; the category comes
			// from the sheet name's prefix, and an unknown prefix stops nothing.
			if(!IsAvailable(cueSheetName))
			{
				return;
			}

			SoundCategory category = GetSoundCategory(cueSheetName);
			if(category == SoundCategory.Max)
			{
				return;
			}

			category = TranslateSoundCategory(category);

			List<List<ISoundPlayer>> playerPtr = Instance.players;
			List<ISoundPlayer> playersOfCategory = playerPtr[(int)category];

			for (int i = 0; i < playersOfCategory.Count; i++)
			{
				ISoundPlayer player = playersOfCategory[i];

				if(player == null)
				{
					continue;
				}

				if (cueSheetName.Equals (player.SheetName)) {
					player.Stop(fadeTime);
				}
			}
		}


		// 最後の再生が終わって、次のIntroに移らないように
		public static void SetPlayToTheLast()
		{
			// Marks every player that is currently playing, so later Stop calls leave those cues
			// running to their end; ForceStop still stops them.
			if(!IsAvailable(SoundCategory.Max))
			{
				return;
			}

			List<List<ISoundPlayer>> playerPtr = Instance.players;
			for(int i = 0 ; i < playerPtr.Count ; i++)
			{
				for(int j = 0 ; j < playerPtr[i].Count ; j++)
				{
					Instance.players[i][j].SetPlayToTheLast();
				}
			}
		}

		public static void SetPlayToTheLast(PlayInfo info)
		{
			if(info==null || info.category == SoundCategory.Max)
			{
				return;
			}

			if(!IsAvailable(info.cueName))
			{
				return;
			}

			ISoundPlayer player = GetPlayer(info);

			if(player != null)
			{
				player.SetPlayToTheLast();
			}
		}

		public static void SetPlayToTheLast(SoundCategory category)
		{
			if(!IsAvailable(category))
			{
				return;
			}

			category = TranslateSoundCategory(category);

			List<List<ISoundPlayer>> playerPtr = Instance.players;
			List<ISoundPlayer> playersOfCategory = playerPtr[(int)category];

			for (int i = 0; i < playersOfCategory.Count; i++)
			{
				ISoundPlayer player = playersOfCategory[i];

				if(player == null)
				{
					continue;
				}

				player.SetPlayToTheLast();
			}
		}

		/// <summary>
		/// Returns the stored category level; ENV reads the SE value.
		/// </summary>
		public static float GetVolume(SoundCategory category)
		{
			category = TranslateSoundCategory(category);
			return Instance.categoryVolumes[(int)category];
		}

		public static float GetVolume(PlayInfo info)
		{
			ISoundPlayer player = GetPlayer(info);
			// -1 means no player holds this playback id.
			return player != null ? player.GetVolume() : -1.0f;
		}

		/// <summary>
		/// The category level is stored, then each player reapplies its own source volume times the
		/// new value over the given time. A negative time only records the values, so sounds
		/// already playing keep their level and the next Play uses the new one.
		/// </summary>
		public static void SetVolume(SoundCategory category,float volume,float time = 0f)
		{
			if(!IsAvailable(category))
			{
				return;
			}

			category = TranslateSoundCategory(category);

			Instance.categoryVolumes[(int)category] = volume;

			foreach(ISoundPlayer player in Instance.players[(int)category])
			{
				player.SetVolume(player.GetSourceVolume(),volume,time);
			}
		}

		public static void SetVolume(PlayInfo info,float volume,float time = 0f)
		{
			if(!IsAvailable(info.category))
			{
				return;
			}

			ISoundPlayer player = GetPlayer(info);
			if(player==null)
			{
				return;
			}

			// Changes only the cue's own volume and keeps the current category factor, e.g. 0.6
			// with category 0.5 gives 0.3.
			player.SetVolume(volume,GetVolume(info.category),time);
		}

		/// <summary>
		/// Muting writes 0 as the category factor to every player at once but leaves
		/// categoryVolumes as they are, so Mute(false) restores each category's stored level. A
		/// sound started while muted takes the stored category level.
		/// </summary>
		public static void Mute(bool on)
		{
			if(!IsAvailable(SoundCategory.Max))
			{
				return;
			}

			// Categories are walked by value from BGM up to but not including Max; the ENV list is
			// empty, so its step does nothing.
			for(SoundCategory category = SoundCategory.BGM ; category < SoundCategory.Max ; category ++)
			{
				foreach(ISoundPlayer player in Instance.players[(int)category])
				{
					player.SetVolume(player.GetSourceVolume(),on ? 0f : GetVolume(category),0f);
				}
			}
		}

		public static void SetPitch(PlayInfo info,float pitch,float time = 0f)
		{
			ISoundPlayer player = GetPlayer(info);

			if(player!=null)
			{
				player.SetPitch(pitch,time);
			}
		}

		public static void SetAisac(SoundCategory category,string cueName,string controlName,float value ,float time = 0.0f )
		{
			// Targets the first player in the category whose cue name matches, playing or not; the
			// category is used as given.
			ISoundPlayer player = GetPlayer(category,cueName);

			if(player==null)
			{
				return;
			}

			player.SetAisac(controlName,value,time);
		}

#region 情報取得

		public static CriAtomExPlayback.Status GetStatus(PlayInfo info)
		{
			ISoundPlayer player = GetPlayer(info);
			// A missing player reads as Removed, the same as a finished one.
			return player != null ? player.GetStatus() : CriAtomExPlayback.Status.Removed;
		}

		public static bool IsPlaying(PlayInfo info)
		{
			ISoundPlayer player = GetPlayer(info);
			return player != null ? player.GetStatus() == CriAtomExPlayback.Status.Playing : false;
		}

		/// <summary> 指定のシートが再生中かどうかを返却します。 </summary>
		/// <param name="category">サウンドカテゴリ</param>
		/// <param name="sheetName">対象のシート名。指定しない場合は、指定したカテゴリがどれか1つでも再生中であればTrueを返します。</param>
		/// <returns>再生中の場合、Trueを返却します。</returns>
		public static bool IsPlaying(SoundCategory category,string sheetName=null)
		{
			// True if any player in the category reads Playing, fade-out included, and, when a
			// sheet name is given, has a matching SheetName. The category is used as given.
			// UnloadExec polls this to wait for a sheet to fall silent.
			bool isPlaying = false;
			if(sheetName!=null)
			{
				foreach(ISoundPlayer player in Instance.players[(int)category])
				{
					isPlaying |= player.IsPlaying(false) && sheetName.Equals(player.SheetName);
				}
			}
			else
			{
				foreach(ISoundPlayer player in Instance.players[(int)category])
				{
					isPlaying |= player.IsPlaying(false);
				}
			}

			return isPlaying;
		}

		public static float GetTime(PlayInfo info)
		{
			float resultTime = 0f;

			// BGM time is moved back by the total offset and clamped at 0, e.g. 10.0 − 0.15 =
			// 9.85; a BGM player that isn't playing reads 0. Other categories return the player's
			// own time.
			if(info.category == SoundCategory.BGM)
			{
				BGMPlayer player =(BGMPlayer)GetPlayer(info);

				if(player==null)
				{
					return 0f;
				}

				if(player.IsPlaying())
				{
					resultTime = player.GetTime() - musicOffsetTime;
				}

				resultTime = 0f < resultTime ? resultTime : 0f;

				return resultTime;
			}
			else
			{
				ISoundPlayer player = GetPlayer(info);

				if(player==null)
				{
					return 0f;
				}

				return player.GetTime();
			}
		}

		public static void SetTime(PlayInfo info,float time)
		{
			if(info==null)
			{
				return;
			}

			ISoundPlayer player = GetPlayer(info);
			if(player==null)
			{
				return;
			}

			// For BGM the offset is subtracted only while playing, then the time is clamped, e.g.
			// 0.1 − 0.15 becomes 0. The new playback id goes back into info so later lookups still
			// find the player.
			if(info.category == SoundCategory.BGM)
			{
				if(player.IsPlaying())
				{
					time -= musicOffsetTime;
				}
				time = 0f < time ? time : 0f;
				info.instanceId = player.SetTime(time);
			}
			else
			{
				info.instanceId = player.SetTime(time);
			}
		}
#endregion

		/// <summary>
		/// 自分を含めた同じカテゴリに属するプレイヤーをすべて停止する
		/// (モード更新で現在モードと被る場合はストップ(フェードはあり))
		/// </summary>
		public static void SetSoundMode(SoundMode mode, bool isCurrent = true, float time = 0.3f)
		{
			// Reads the saved volumes for the mode and applies them to BGM, SE and VOICE; MUSIC
			// keeps its level and other modes only change m_currentSoundMode. With isCurrent the
			// change ramps over time seconds; otherwise the levels are stored for later plays.
			// Before initialization SetVolume returns early, so nothing is stored.
			m_currentSoundMode = mode;

			ValdeNor.SaveData.ConfigSaveData config = VELBEVEX.JsonSaveData<ValdeNor.SaveData.ConfigSaveData>.Load();

			switch( mode )
			{
				case SoundMode.MENU:
					SetVolume( SoundCategory.BGM,config.SystemBGMVolume, isCurrent ? time : -1f );
					SetVolume( SoundCategory.SE,config.SystemSEVolume, isCurrent ? time : -1f );
					SetVolume( SoundCategory.VOICE,config.SystemVoiceVolume, isCurrent ? time : -1f );
					break;
				case SoundMode.DANCE:
					SetVolume( SoundCategory.BGM,config.DanceBGMVolume, isCurrent ? time : -1f );
					SetVolume( SoundCategory.SE,config.DanceSEVolume, isCurrent ? time : -1f );
					SetVolume( SoundCategory.VOICE,config.DanceVoiceVolume, isCurrent ? time : -1f );
					break;
			}
		}

		/// <summary>
		/// The saved tap timing value divided by 60 becomes the user delay, e.g. 6 gives 0.1 s; the
		/// property setter also rebuilds the total offset.
		/// </summary>
		public override void Init()
		{
			ValdeNor.SaveData.ConfigSaveData configSaveData = VELBEVEX.JsonSaveData<ValdeNor.SaveData.ConfigSaveData>.Load();
			UserDelayTime = configSaveData.TapTimingValue / 60f;
		}


		/// <summary>
		/// A second manager destroys its own GameObject and leaves the first alone. The first
		/// registers itself, survives scene loads and builds the player pools before any Start
		/// runs.
		/// </summary>
		protected override void Awake()
		{
			if (Instance!=null )
			{
				Debug.LogErrorFormat("二つ目の {0} が生成されました。削除します。",gameObject.name);
				Destroy( gameObject );
				return;
			}

			IsCreated = true;
			Instance = this;

			// 画面遷移しても値を保持したいので
			DontDestroyOnLoad (gameObject);

			// 各サウンドタイプのプレイヤーコンポーネントを作成
			players.Add (new List<ISoundPlayer>(){gameObject.AddComponent<BGMPlayer>(),gameObject.AddComponent<BGMPlayer>(),gameObject.AddComponent<BGMPlayer>(),gameObject.AddComponent<BGMPlayer>(),});
			// players is indexed by (int)category, so the order of these Add calls decides which
			// pool serves which category. This empty second list fills ENV's slot, since ENV
			// requests go to SE through TranslateSoundCategory. Around it sit four BGM players,
			// one MUSIC, six SE and six VOICE.
			players.Add (new List<ISoundPlayer>());
			players.Add (new List<ISoundPlayer>(){gameObject.AddComponent<MusicPlayer>()});
			players.Add (new List<ISoundPlayer>(){gameObject.AddComponent<SEPlayer> (), gameObject.AddComponent<SEPlayer> (), gameObject.AddComponent<SEPlayer> (), gameObject.AddComponent<SEPlayer> (),gameObject.AddComponent<SEPlayer>(),gameObject.AddComponent<SEPlayer>()});
			players.Add (new List<ISoundPlayer>(){gameObject.AddComponent<VoicePlayer> (),gameObject.AddComponent<VoicePlayer> (),gameObject.AddComponent<VoicePlayer> (),gameObject.AddComponent<VoicePlayer> (),gameObject.AddComponent<VoicePlayer> (),gameObject.AddComponent<VoicePlayer> ()});

			// SoundTypeの数分
			for(int i = 0 ; i < (int)SoundCategory.Max ; i++)
			{
				// Every category starts at full level until SetSoundMode applies saved values.
				categoryVolumes.Add(1f);
			}

			// CriAtom初期化
			m_atom = gameObject.GetComponent<CriAtom>();
		}


		//==========================================================================
		// 基本関数(ゲーム起動一回目)
		//==========================================================================
		void Start()
		{
			// Setting ServerDelayTime also rebuilds the offset. The latency coroutine then
			// completes start-up over later frames, so checked sound calls are refused until it
			// ends.
			ServerDelayTime = 0f;

			// ADXレイテンシ初期化値
			StartCoroutine(LatencyEstimator());
		}

		void OnDestroy()
		{
			// A second instance that removed itself in Awake leaves the running manager untouched.
			if(Instance != this)
			{
				return;
			}

			// Playback is stopped before isInitialized is cleared, because Stop does nothing once
			// that flag is false.
			Stop(0f);
			StopAllCoroutines();

			isInitialized = false;

			base.OnDestroy();
		}


		/// <summary>
		/// サウンドレイテンシの計測開始
		/// </summary>
		private static IEnumerator LatencyEstimator()
		{
			// The estimator is polled every frame until it reports Measured and is then shut down;
			// its estimate in milliseconds is converted to seconds. Only after this do IsAvailable
			// checks pass, and the menu mode is applied with its default 0.3 s ramp.
			CriAtomExLatencyEstimator.InitializeModule();
			var info = CriAtomExLatencyEstimator.GetCurrentInfo();
			yield return new WaitWhile(()=>
			{
				info = CriAtomExLatencyEstimator.GetCurrentInfo();
				return info.status != CriAtomExLatencyEstimator.Status.Measured;
			});
			CriAtomExLatencyEstimator.FinalizeModule();
			adxDelayTime = (float)(info.estimated_latency) / 1000f;
			adxDelayTime = 0f;//フリック時間002合わし目安は0.07ディレイ
			musicOffsetTime = adxDelayTime + serverDelayTime + userDelayTime;
			isInitialized = true;

			SetSoundMode(SoundMode.MENU);
		}

#region 小さいツール群
		/// <summary>
		/// Prefix checks run in order and a later match overwrites an earlier one; matching is
		/// case-sensitive. Examples: "SE_hit" → SE, "ENV_rain" → SE, "VO_01" or "ma01" → VOICE,
		/// "BGM_title" → BGM, "MUSIC_a" → MUSIC, anything else → Max.
		/// </summary>
		private static SoundCategory GetSoundCategory(string cueName)
		{
			SoundCategory result = SoundCategory.Max;

			if(cueName.IndexOf("VO_")==0 || cueName.IndexOf("ma")==0 || cueName.IndexOf("VOICE")==0)
			{
				result = SoundCategory.VOICE;
			}
			if(cueName.IndexOf("SE")==0)
			{
				result = SoundCategory.SE;
			}
			if(cueName.IndexOf("ENV")==0)
			{
				result = SoundCategory.SE;
			}
			if(cueName.IndexOf("BGM")==0)
			{
				result = SoundCategory.BGM;
			}
			if(cueName.IndexOf("MUSIC")==0)
			{
				result = SoundCategory.MUSIC;
			}

			return result;
		}

		private static SoundCategory GetSoundCategory(Enum id)
		{
			SoundCategory result = SoundCategory.Max;

			if(id.GetType() == typeof(SoundMUSIC) )
			{
				result = SoundCategory.MUSIC;
			}
			else if(id.GetType() == typeof(SoundBGM) )
			{
				result = SoundCategory.BGM;
			}
			else if(id.GetType() == typeof(SoundENV) )
			{
				result = SoundCategory.ENV;
			}
			else if(id.GetType() == typeof(SoundSE) )
			{
				result = SoundCategory.SE;
			}
			else if(id.GetType() == typeof(SoundVOICE) )
			{
				result = SoundCategory.VOICE;
			}
			else
			{
				Debug.LogErrorFormat("enum type invalid : {0} is not Sound' enum type.",id.GetType());
			}

			return result;
		}

		/// <summary>
		/// Returns the first player in the pool with this cue name, or null; the category is used
		/// as given. With checkPlaying only players that are playing and not fading out qualify.
		/// </summary>
		private static ISoundPlayer GetPlayer(SoundCategory category,string cueName,bool checkPlaying=false)
		{
			ISoundPlayer result = null;

			if(checkPlaying)
			{
				result = Instance.players[(int)category].Find( s => s.CueName == cueName &&s.IsPlaying(true) );
			}
			else
			{
				result = Instance.players[(int)category].Find( s => s.CueName == cueName );
			}

			return result;
		}

		/// <summary>
		/// Matches by the current playback id, so it finds nothing once the player has prepared or
		/// seeked to a new playback unless info.instanceId was updated.
		/// </summary>
		private static ISoundPlayer GetPlayer(PlayInfo info)
		{
			if(info==null)
			{
				return null;
			}

			return Instance.players[(int)info.category].Find(s => s.GetPlaybackID() == info.instanceId);
		}

		private static ISoundPlayer GetFreePlayer(SoundCategory category)
		{
			category = TranslateSoundCategory(category);

			// Whether a player is free is decided by its IsFinished; the first free player in list
			// order is taken.
			ISoundPlayer result = Instance.players[(int)category].Find(s => s.IsFinished());

			// 全部再生中なら一番最初に再生したのを停止して再生
			if(result == null)
			{
				// When no player is free, the first player in the list is reused whatever it is
				// doing. A BGM player is stopped first so its next Play starts the new cue.
				result = Instance.players[(int)category][0];
				if(category == SoundCategory.BGM)
				{
					result.ForceStop(-1f);
				}
			}

			return result;
		}

		/// <summary>
		/// ENV shares the SE pool and SE level wherever this is applied; GetPlayer and
		/// IsPlaying(category) use the category as given.
		/// </summary>
		private static SoundCategory TranslateSoundCategory(SoundCategory category)
		{
			//ENVはSEの再生を使いまわし(ENVプレイヤーも作ったけど使ってない)
			if(category == SoundCategory.ENV)
			{
				category = SoundCategory.SE;
			}

			return category;
		}

		/// <summary>
		/// Max stands for no particular category, so only the initialized flag and the instance are
		/// checked.
		/// </summary>
		private static bool IsAvailable(SoundCategory category = SoundCategory.Max)
		{
			if(!isInitialized)
			{
				return false;
			}

			if(Instance==null)
			{
				return false;
			}

			if(category != SoundCategory.Max && Instance.players[(int)category] == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A null cue name falls back to the general check; otherwise the category comes from the
		/// name's prefix, and an unknown prefix gives Max, which also gets only the general check.
		/// </summary>
		private static bool IsAvailable(string cueName)
		{
			if(cueName==null)
			{
				return IsAvailable(SoundCategory.Max);
			}
			return IsAvailable(GetSoundCategory(cueName));
		}
#endregion

#region 2015/12/16 追加分
		/// <summary>
		/// ロードシートの数を取得する
		/// </summary>
		public static int LoadingCount { get { return Instance.m_loader.LoadingCount; } }

		public static bool IsLoading { get { return Instance.m_loader.IsLoading; } }

		/// <summary>
		///	ダウンロードしているシートの名前を取得する
		/// </summary>
		public static string DownloadingSheetName { get { return Instance.m_downloader.DownloadingSheetName; } }

		/// <summary>
		///	ダウンロードしているシートの数を取得する
		/// </summary>
		public static int DownloadingCount { get { return Instance.m_downloader.DownloadingCount; } }

		/// <summary>
		///	ダウンロードの進行度取得(ファイルサイズをもとにする為、別情報が送られてきたらまた考える
		/// </summary>
		public static float DownloadingProgress { get { return Instance.m_downloader.DownloadingProgress; } }

		// ダウンロード中か
		public static bool IsDownloading
		{
			get{ return Instance.m_downloader.IsDownloading || Instance.m_isDownloading; }
		}

		// レディは来てるけどマニフェストが取れてない場合あり
		//ダウンロードの処理が終わったらマニフェストまでちゃんととったかどうか
		public static bool IsReady
		{
			get{ return Instance.m_downloader.IsReady; }
		}

		/// <summary>
		/// CueIdから対応するCueSheet名を取得
		/// </summary>
		public static string GetSheetName(SoundCategory category, string cueName) {
			// Cue sheets on the CriAtom are searched from last to first, so when several contain
			// the cue the last one wins; an empty string comes back when none has it or a sheet's
			// acb is null.
			string sheetName = string.Empty;
			for(int i = Instance.m_atom.cueSheets.Length - 1; 0 <= i; --i) {
				if(Instance.m_atom.cueSheets[i].acb != null && Instance.m_atom.cueSheets[i].acb.Exists(cueName)) {
					sheetName = Instance.m_atom.cueSheets[i].name;
					break;
				}
			}
			return sheetName;
		}

		public static void LoadCueSheet(string cueSheetName, Action<SoundLoader.ErrorStatus> endEvent = null)
		{
			LoadCueSheet(new string[] { cueSheetName }, endEvent);
		}

		/// <summary>
		/// A null or empty list returns at once and endEvent is never called.
		/// </summary>
		public static void LoadCueSheet(string[] cueSheetList, Action<SoundLoader.ErrorStatus> endEvent = null)
		{
			if(null == cueSheetList || 0 == cueSheetList.Length)
			{
				return;
			}

			List<string> _cueSheetList = new List<string>(cueSheetList);

			// 特定のシートに接尾番号をつけてるものに対応する為の処理 例:ms0101_001…
			foreach(var _cueSheetName in cueSheetList)
			{
				// Numbered variants are probed from 1 upward until the downloader has no such
				// sheet, and each one found is put at the front. Example: for "abc" with "abc1"
				// and "abc2" present, the list becomes abc2, abc1, abc.
				int add = 1;

				while(true)
				{
					string additionalSheetName = string.Format("{0}{1}", _cueSheetName, add++);
					if(IsExist(additionalSheetName))
					{
						_cueSheetList.Insert(0, additionalSheetName);
						continue;
					}

					break;
				}
			}
			

			// ロード予定のシートを追記
			Instance.m_loadQueList.AddRange(_cueSheetList);

			// The completion callback is invoked only after the loader finishes binding and
			// IsLoading then turns false. It receives the loader's status.
			SoundLoader.ErrorStatus bindStatus = SoundLoader.ErrorStatus.None;
			// The status action stores the loader's result in bindStatus; the lambda handed to
			// LoadFinish ignores LoadFinish's own None argument and passes that stored status
			// instead.
			Instance.StartCoroutine(Instance.m_loader.Bind(_cueSheetList.ToArray(), () => {
				Instance.StartCoroutine(LoadFinish(_ => endEvent?.Invoke(bindStatus), _cueSheetList[0]));},
				status => bindStatus = status));
		}
		
		/// <summary>
		/// Waits until the loader's IsLoading reads false, then calls endEvent once.
		/// </summary>
		private static IEnumerator LoadFinish(Action<SoundLoader.ErrorStatus> endEvent, string sheetName)
		{
			// 読み込みが終了するまで待機
			yield return new WaitWhile(() => {return IsLoading;});

			// 読み込み終了時に呼ぶ関数を呼ぶ
			if(null != endEvent)
			{
				endEvent(SoundLoader.ErrorStatus.None);
			}
		}

		/// <summary>
		/// Each sheet is stopped with its cue fade and its unload queued, then numbered variants 1,
		/// 2, ... get the same treatment until CriAtom has no ACB for the next number. Variants are
		/// found through CriAtom here, while LoadCueSheet asks the downloader.
		/// </summary>
		public static void UnloadCueSheet(string[] cueSheetList, Action endEvent = null)
		{
			List<SoundCategory> categories = new List<SoundCategory>();
			SoundCategory soundCategory;

			// シートからアンロード
			foreach(var sheetName in cueSheetList)
			{
				// シートからカテゴリー取得
				soundCategory = GetSoundCategory(sheetName);
				Stop(sheetName);

				// すべてのキューをアンロード
				UnloadCueSheet(sheetName);

				// バンドルの中に接尾番号の付加が無いかを確認
				int add = 1;
				while(true)
				{
				    string additionalSheetName = string.Format("{0}{1}", sheetName, add++);
				    if(null == CriAtom.GetAcb(additionalSheetName))
					{
						break;
					}

					Stop(additionalSheetName);
					UnloadCueSheet(additionalSheetName);
				}
			}
		}

		// シートから指定したキューシートをアンロード
		private static void UnloadCueSheet(string cueSheetName)
		{
			// Nothing is queued for a sheet CriAtom doesn't know; otherwise UnloadExec runs as a
			// coroutine on the manager.
			CriAtomCueSheet sheet = CriAtom.GetCueSheet(cueSheetName);

			if(null == sheet)
			{
				return;
			}

			Instance.StartCoroutine(UnloadExec(cueSheetName));
		}

		/// <summary>
		/// Waits each frame while a player in the sheet's category is playing that sheet, then
		/// unbinds it; a sheet with no known prefix is unbound without that wait.
		/// </summary>
		private static IEnumerator UnloadExec(string cueSheetName)
		{
			SoundCategory category = GetSoundCategory(cueSheetName);

			// 再生が終了するまで待機
			yield return new WaitWhile(() => {return category != SoundCategory.Max && IsPlaying(category, cueSheetName);});

			// 再生終了後にアンロード
			Instance.m_loader.UnBind(cueSheetName);
		}

		/// <summary>
		/// The unload only starts a coroutine, so the load is requested before the old sheet is
		/// actually unbound.
		/// </summary>
		public static void ReplaceSheet(string removeSheetName, string loadSheetName)
		{
			UnloadCueSheet(removeSheetName);
			LoadCueSheet(loadSheetName);
		}

		public static void InitDownload(Action<SoundDownloader.ErrorStatus> endEvent = null)
		{
			// The downloader's status goes to InitDownloadFinish first and then to endEvent.
			Instance.m_downloader.InitRequest((SoundDownloader.ErrorStatus status) => {
				InitDownloadFinish(status);
				if(null != endEvent)
				{
					endEvent(status);
				}
			});
		}

		private static void InitDownloadFinish(SoundDownloader.ErrorStatus status)
		{
		}

		/// <summary>
		/// Asks the downloader whether the sheet has been downloaded; LoadCueSheet uses it to find
		/// numbered variants.
		/// </summary>
		public static bool IsExist(string cueSheetName)
		{
			return Instance.m_downloader.IsDownloaded(cueSheetName);
		}

		// サウンドのダウンロード
		public static void Download(string sheetName, Action<SoundDownloader.ErrorStatus> endEvent = null, bool isBind = false)
		{
			// A sheet with a download path finishes at once with None if it has no saved record,
			// or if its saved file is downloaded and latest, binding first when isBind is set and
			// a sheet name is recorded. Any other sheet, including one without a download path, is
			// unloaded if loaded, remembered for reload and downloaded.
			SoundDownloadSaveData saveData = SoundDownloadSaveData.Load();
			SoundDataInfo info = saveData.Get(sheetName);
			// The flag is set before anything else. A sheet that needs no download clears it again
			// before returning.
			Instance.m_isDownloading = true;

			if(null != Instance.m_downloader.GetDownloadPath(sheetName))
			{
				// When the sheet has a download path but no saved record, the callback fires now.
				// Execution then returns without the unload and download steps below.
				if(null == info)
				{
					Instance.m_isDownloading = false;
					if(null != endEvent)
					{
						endEvent(SoundDownloader.ErrorStatus.None);
					}
					return;
				}
				else
				{
					// 最新データだった場合はバインドを行いコールバックを戻す
					if(Instance.m_downloader.IsDownloaded(info.path) && Instance.m_downloader.IsLatest(info.sheetName))
					{
						Instance.m_isDownloading = false;
						if(!isBind)
						{
							if(null != endEvent)
							{
								endEvent(SoundDownloader.ErrorStatus.None);
							}
						}
						else
						{
							if(null != info.sheetName)
							{
							 	Instance.m_loader.Bind(sheetName);
							}

							if(null != endEvent)
							{
								endEvent(SoundDownloader.ErrorStatus.None);
							}
						}
						return;
					}
				}
			}

			// シートをアンロード
			if(null != CriAtom.GetCueSheet(sheetName))
			{
				UnloadCueSheet(sheetName);
				Instance.m_reloadSheetName.Add(sheetName);
			}

			Instance.StartCoroutine(Instance.DownloadExec(new List<string>(){sheetName}, endEvent));
		}

		// 複数数ダウンロード
		public static void Download(string[] sheetList, Action<SoundDownloader.ErrorStatus> endEvent = null, bool isBind = false)
		{
			// Unlike the single version, sheets without a download path or a saved record are
			// skipped, and endEvent runs once, after DownloadFinish, even when nothing needed
			// downloading.
			SoundDownloadSaveData saveData = SoundDownloadSaveData.Load();
			SoundDataInfo info = null;
			Instance.m_isDownloading = true;

			List<string> downloadList = new List<string>();
			Instance.m_downloader.ResetStatus();

			foreach(var sheetName in sheetList)
			{
				if(null != Instance.m_downloader.GetDownloadPath(sheetName))
				{
					info = saveData.Get(sheetName);

					if(null == info)
					{
						continue;
					}
					else
					{
						if(Instance.m_downloader.IsDownloaded(info.path) && Instance.m_downloader.IsLatest(info.sheetName))
						{
							// バインドだけニーズがある関数なので
							if(isBind)
							{
								Instance.m_loader.Bind(sheetName);
							}

							continue;
						}
						else
						{
							// シートをアンロード
							if(null != CriAtom.GetCueSheet(sheetName))
							{
								UnloadCueSheet(sheetName);
								Instance.m_reloadSheetName.Add(sheetName);
							}

							downloadList.Add(sheetName);
						}
					}
				}
			}

			Instance.StartCoroutine(Instance.DownloadExec(downloadList, endEvent));
		}

		// バインド処理で使う場合あり
		private IEnumerator DownloadExec(List<string> downloadList, Action<SoundDownloader.ErrorStatus> endEvent = null)
		{
			// ロード待ち
			foreach(var sheetName in downloadList)
			{
				// Each listed sheet is waited on in turn while its bind status, as an int, is from
				// 1 to 3, so downloads are requested only after all of them have left that range;
				// every request then goes out before DownloadFinish starts watching.
				yield return new WaitWhile(()=>{return 0 < (int)m_loader.BindStatus(sheetName) && (int)m_loader.BindStatus(sheetName) < 4;});
			}

			// ダウンロード開始
			foreach(var sheetName in downloadList)
			{
				m_downloader.Request(sheetName);
			}

			Instance.StartCoroutine(Instance.DownloadFinish(endEvent));
		}

		// サウンドのダウンロードの完了時処理
		private IEnumerator DownloadFinish(Action<SoundDownloader.ErrorStatus> endEvent = null)
		{
			// Waits until the downloader is idle, refreshes the loader's sheet list, reloads the
			// sheets unloaded for download, clears the flag and reports the downloader's latest
			// error status.
			yield return new WaitWhile(()=>{return Instance.m_downloader.IsDownloading;});

			Instance.m_loader.UpdateSheetList();

			if(0 < m_reloadSheetName.Count)
			{
				LoadCueSheet(m_reloadSheetName.ToArray());
			}

			Instance.m_isDownloading = false;

			if(null != endEvent)
			{
				endEvent(Instance.m_downloader.GetLatestErrorStatus());
			}
		}

		public static string[] GetDownloadList(bool all = false)
		{
			return Instance.m_downloader.GetDownloadList(all);
		}

		/// <summary>
		/// ダウンロードが必要なシートのリストを返す
		/// </summary>
		/// <param name="sheetList">調べたいリスト</param>
		public static string[] GetDownloadList(string[] sheetList)
		{
			return Instance.m_downloader.GetDownloadList(sheetList);
		}

		/// <summary>
		/// ダウンロードのサイズを返す
		/// </summary>
		/// <param name="sheetList">調べたいリスト</param>
		public static long GetDownloadSize(string[] sheetList)
		{
			return Instance.m_downloader.GetDownloadSize(sheetList);
		}

#endregion

#region デバッグ用
		/// <summary>
		/// Calls to this method are left out of builds that don't define UNITY_DEBUG.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_DEBUG")]
		private static void Log(string message,string color="silver")
		{
		}
#endregion
	}
}
