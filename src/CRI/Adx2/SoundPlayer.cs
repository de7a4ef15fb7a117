/*
 * Plays cues through a CriAtomSource that Start adds to the GameObject, so Start must run before
 * Play. Play sets fade-in, pitch and start time, then keeps the returned playback in m_playback.
 * Update polls that playback to fire the start callback once when it is playing and the stop
 * callback once when it is removed. Volume, pitch and AISAC can be set at once or faded by
 * coroutines that interpolate over unscaled fixed time. m_isPlayToTheLast makes Stop do nothing
 * until a new Play, a ForceStop, or the Stopped coroutine clears it.
 */
using System.Collections;
using UnityEngine;


namespace CRI.Adx2
{
	/// <summary>
	/// Soundプレイヤークラス
	/// </summary>
	public class SoundPlayer : SoundInfo, ISoundPlayer
	{
		

		#region 再生制御系
		/// <summary>
		/// 再生処理
		/// </summary>

		public uint Play(string cueName, string sheetName, int blockId = -1, float startTime = 0f, float fadeTime = 0f, float delayTime = 0f, float sourceVolume = 1f, float categoryVolume = 1f, float pitch = 0f, SoundPlayerDelegate startCallback = null, SoundPlayerDelegate stopCallback = null)
		{
			// While the source is paused, nothing plays and the method returns 0; the fields and
			// callbacks are left as they were.
			if (m_source.IsPaused())
			{
				return 0;
			}

            // 楽曲のボリュームを設定
            m_sourceVolume = sourceVolume;
			// 再生設定を構築
			m_source.player.SetFadeInTime((int)(fadeTime * 1000.0f));	// フェードイン時間を設定
			// Seconds become integer milliseconds, so a delay of 0.5 becomes 500.
			m_source.player.SetFadeInStartOffset((int)(delayTime * 1000.0f));	// フェードインを再生開始時に行うかを設定
			m_source.player.SetPitch(pitch);	// ピッチを設定
			// A start of 1.25 seconds becomes 1250 milliseconds.
			m_source.player.SetStartTime((long)(int)(startTime * 1000f));          // 開始時間を設定
            
			m_source.cueSheet = sheetName;
			m_cueName = cueName;
			m_sheetName = sheetName;
			// The source plays at the product of the two volumes, for example 0.8 × 0.5 = 0.4.
			m_source.volume = sourceVolume * categoryVolume;

			m_playback = m_source.Play(cueName);
			// New callbacks replace any that have not fired yet.
			m_playStartDelegate = startCallback;
			m_playStopDelegate = stopCallback;
			m_isPlayToTheLast = false;

			// 制御に使うプレイバックIDを返す
			return m_playback.id;
		}

		/// <summary>
		/// 一時停止
		/// </summary>
		/// <param name="prep">準備中に行うか.</param>
		public void Pause(bool prep = false)
		{
			switch (m_source.status)
			{
				// While the source is preparing, it pauses only if prep is true; other statuses
				// are left alone.
				case CriAtomSource.Status.Prep:
					if (prep)
					{
						m_source.Pause(true);
					}
					break;
				case CriAtomSource.Status.Playing:
					m_source.Pause(true);
					break;
			}
		}

		/// <summary>
		/// 再開
		/// </summary>
		public void Resume()
		{
			m_source.Pause(false);
		}

		/// <summary>
		/// 停止
		/// </summary>
		public void Stop(float fadeTime = -1.0f)
		{
			// While play-to-the-last is set, every Stop is ignored.
			if (m_isPlayToTheLast)
			{
				return;
			}


			// -1 stops without a fade time and also cancels running fades and any pending Stopped
			// coroutine.
			if (fadeTime == -1.0f)
			{
				m_source.player.SetFadeOutTime(-1);
				m_source.player.Stop(false);
				m_isPlayToTheLast = false;
				StopAllCoroutines();

			}
			else
			{
				m_source.player.SetFadeOutTime((int)(fadeTime * 1000.0f));
				// 0 passes true to Stop. Any other value passes false, and only a positive value
				// starts Stopped to clean up once the playback is removed.
				m_source.player.Stop(fadeTime == 0.0f ? true : false);
				m_isPlayToTheLast = false;
				if (0.0f < fadeTime)
				{
					StartCoroutine(Stopped());
				}
			}
		}
		#endregion 再生制御系

		#region ステート取得系

		/// <summary>
		/// 強制停止
		/// </summary>
		/// <param name="fadeTime">Fade time.</param>
		public void ForceStop(float fadeTime = -1.0f)
		{
			// Unpauses before stopping. It then resets the player and clears both flags and every
			// coroutine, whatever fadeTime is.
			if (m_source.IsPaused())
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
		/// 最後まで再生する
		/// </summary>
		public void SetPlayToTheLast()
		{
			// Has an effect only while the playback is playing.
			if( IsPlaying())
			{
				m_isPlayToTheLast = true;
			}
		}

		/// <summary>
		/// 再生Volumeを取得する
		/// </summary>
		/// <returns>再生Volume</returns>
		public float GetSourceVolume()
		{
			return m_sourceVolume;
		}


		/// <summary>
		/// 現在のVolumeを取得する
		/// </summary>
		/// <returns>プレイバックのVolume</returns>
		public float GetVolume()
		{
			return m_source.volume;
		}

		/// <summary>
		/// Volumeを設定する
		/// </summary>
		public void SetVolume(float sourceVolume, float categoryVolume, float time = 0.0f)
		{
			// 楽曲のボリュームを設定
			m_sourceVolume = sourceVolume;
			// A negative time updates only m_sourceVolume and leaves the source volume unchanged.
			if (time > 0.0f)
			{
				StartCoroutine(VolumeUpdate(sourceVolume * categoryVolume, time));
			}
			else if (time == 0.0f)
			{
				m_source.volume = (sourceVolume * categoryVolume);
			}
		}

		/// <summary>
		/// 現在のピッチを取得する
		/// </summary>
		/// <returns>プレイバックのピッチ</returns>
		public float GetPitch()
		{
			return m_source.pitch;
		}

		/// <summary>
		/// ピッチを設定
		/// </summary>
		/// <param name="pitch">Pitch.</param>
		/// <param name="time">Time.</param>
		public void SetPitch(float pitch, float time = 0.0f)
		{
			// A zero or negative time sets the pitch at once.
			if (time > 0.0f)
			{
				StartCoroutine(PitchUpdate(pitch, time));
			}
			else
			{
				m_source.pitch = pitch;
			}
		}

		/// <summary>
		/// AISAC値の設定
		/// </summary>
		/// <param name="controlName">コントロール名（キャメルケース）.</param>
		/// <param name="value">値</param>
		/// <param name="time">時間</param>
		public void SetAisac(string controlName, float value, float time = 0.0f)
		{
			// Only zero sets the control at once, and such a set also updates m_aisacValue.
			if (time == 0.0f)
			{
				m_source.SetAisacControl(controlName, value);
				m_aisacValue = value;
			}
			else
			{
				StartCoroutine(AisacUpdate(controlName, value, time));
			}
		}

		/// <summary>
		/// 現在時間を取得する
		/// </summary>
		/// <returns>現在時間</returns>
		public float GetTime()
		{
			// The source time is in milliseconds, so 1500 becomes 1.5.
			return (float)m_source.time / 1000.0f;
		}

		/// <summary>
		/// 時間を設定
		/// </summary>
		/// <param name="time">時間.</param>
		public uint SetTime(float time)
		{
			bool isPaused = m_source.player.IsPaused();
			m_source.player.SetStartTime((long)(int)(time * 1000f));          // 開始時間を設定
			if(m_source.status == CriAtomSource.Status.Playing)
			{
				m_source.Stop();
			}
			
			if (isPaused)
			{
				m_playback = m_source.Play(m_cueName);
				m_playback.Pause();
			}
			else
			{
				m_playback = m_source.Play(m_cueName);
			}

			// 制御に使うプレイバックIDを返す
			return m_playback.id;
		}

		/// <summary>
		/// 楽曲の長さを取得する
		/// </summary>
		/// <returns>楽曲の長さ</returns>
		public float GetLength()
		{
			// Converts the cue length from milliseconds to seconds.
			return m_cueInfo.length / 1000.0f;
		}

		/// <summary>
		/// プレイバックIDを取得する
		/// </summary>
		/// <returns>プレイバックID</returns>
		public uint GetPlaybackID()
		{
			return m_playback.id;
		}

		/// <summary>
		/// 再生の状態を取得する
		/// </summary>
		/// <returns>再生の状態</returns>
		public CriAtomExPlayback.Status GetStatus()
		{
			// An id of 0 is reported as Removed without asking the playback.
			if (m_playback.id == 0)
			{
				return CriAtomExPlayback.Status.Removed;
			}
			return m_playback.GetStatus();
		}

		/// <summary>
		/// 再生中か
		/// </summary>
		/// <returns>真偽</returns>
		/// <param name="isUpdatable">再生中に最新の状態を再取得するか</param>
		public bool IsPlaying(bool isUpdatable = false)
		{
			// Reads the playback's status property; isUpdatable has no effect here.
			return m_playback.status == CriAtomExPlayback.Status.Playing;
		}
		
		/// <summary>
		/// 再生が終了しているかを返す。
		/// </summary>
		/// <returns>再生が終了しているか</returns>
		public bool IsFinished()
		{
			return m_playback.status == CriAtomExPlayback.Status.Removed;
		}

		#endregion ステート取得系

		/// <summary>
		/// The fader is attached so that the fade-in and fade-out settings from Play and Stop
		/// apply.
		/// </summary>
		protected void Start()
		{
			m_source = gameObject.AddComponent<CriAtomSource>();
			m_source.player.AttachFader();
			m_source.cueSheet = m_sheetName;
		}

		protected void Update()
		{
			// 再生コールバック
			if ((m_playStartDelegate != null) && (m_playback.status == CriAtomExPlayback.Status.Playing))
			{
				m_playStartDelegate();
				m_playStartDelegate = null;
			}

			// 停止コールバック
			if ((m_playStopDelegate != null) && (m_playback.status == CriAtomExPlayback.Status.Removed))
			{
				m_playStopDelegate();
				m_playStopDelegate = null;
			}
		}
		#region Coroutine
		/// <summary>
		/// 停止コルーチン
		/// </summary>
		IEnumerator Stopped()
		{
			// WaitWhile checks once per frame. On removal it unpauses, resets parameters, clears
			// the flag and stops every coroutine, including fades that are still running.
			yield return new WaitWhile(() =>
			{
				if (m_playback.status == CriAtomExPlayback.Status.Removed)
				{
					m_source.Pause(false);
					m_source.player.ResetParameters();
					m_isPlayToTheLast = false;
					StopAllCoroutines();
					return false;
				}
				return true;
			});
		}

		public virtual void Release()
		{
		}

		/// <summary>
		/// Interpolates linearly toward the target. For example, from 1.0 to 0.0 over 2 seconds,
		/// after 0.5 seconds timeRate is 0.75 and the volume is 1 + (−1 × 0.25) = 0.75. Because it
		/// uses fixedUnscaledTime, Time.timeScale does not affect it.
		/// </summary>
		private IEnumerator VolumeUpdate(float volume, float time)
		{
			float endTime = Time.fixedUnscaledTime + time;
			float timeRate = 0.0f;
			float startVolume = m_source.volume;
			float diffVolume = volume - m_source.volume;

			yield return new WaitWhile(() =>
			{
				timeRate = (endTime - Time.fixedUnscaledTime) / time;
				if (timeRate <= 0.0f)
				{
					m_source.volume = volume;
					return false;
				}
				m_source.volume = startVolume + (diffVolume * (1.0f - timeRate));
				return true;
			});
		}

		/// <summary>
		/// Same interpolation as VolumeUpdate, starting from the source's current pitch.
		/// </summary>
		private IEnumerator PitchUpdate(float pitch, float time)
		{
			float endTime = Time.fixedUnscaledTime + time;
			float timeRate = 0.0f;
			float startPitch = m_source.pitch;
			float diffPitch = pitch - m_source.pitch;

			yield return new WaitWhile(() =>
			{
				timeRate = (endTime - Time.fixedUnscaledTime) / time;
				if (timeRate <= 0.0f)
				{
					m_source.pitch = pitch;
					return false;
				}
				m_source.pitch = startPitch + (diffPitch * (1.0f - timeRate));
				return true;
			});
		}

		private IEnumerator AisacUpdate(string controlName, float value, float time)
		{
			float endTime = Time.fixedUnscaledTime + time;
			float timeRate = 0.0f;
			// Starts from the last set or faded value, not from the control's current value.
			float startValue = m_aisacValue;
			float diffValue = value - m_aisacValue;

			yield return new WaitWhile(() =>
			{
				timeRate = (endTime - Time.fixedUnscaledTime) / time;
				if (timeRate <= 0.0f)
				{
					m_source.SetAisacControl(controlName, value);
					// Only the final step stores the value, so a fade cut short leaves
					// m_aisacValue at its starting value.
					m_aisacValue = value;
					return false;
				}
				m_source.SetAisacControl(controlName, startValue + (diffValue * (1.0f - timeRate)));
				return true;
			});
		}
		#endregion

	}
}
