/*
 * Drives an AudioSource from a timeline clip: entering plays the assigned clip from the start with
 * the chosen loop flag, exiting stops it, and reverse exit replays it from the beginning.
 */
namespace ValdeNor.Cutscene
{
	using UnityEngine;
	using Utage;
	using CynoTra;
	using UnityEngine.Playables;

	/// <summary>
	/// 声音的播控
	/// </summary>
	public sealed class PlaySoundAction : TimelineAction<AudioSource>
	{
		//音频数据
		[SerializeField] AudioClip m_clip;
		//是否开启循环
		public bool loop;

		//初始化时机
		protected override void OnInitialize(AudioSource audio)
		{
			// Initialization rewinds and stops the source, so it stays silent until the clip is
			// entered.
			audio.time = 0;
			audio.playOnAwake = false;
			audio.Stop();
		}


		//终止时机
		protected override void OnTerminate(AudioSource audio)
		{
			if (audio && IsPlaying)
			{
				audio.Stop();
			}
		}

		//进入片段
		protected override void OnEnter(AudioSource audio )
		{
			audio.clip = m_clip;
			audio.time = 0f;
			audio.loop = loop;
			audio.playOnAwake = false;
			audio.Play();
		}

		//退出片段
		protected override void OnExit(AudioSource audio)
		{
			audio.Stop();
		}

		//逆向退出
		protected override void OnReverseExit(AudioSource audio)
		{
			this.OnEnter(audio);
		}

		//运行状态
		protected override void OnUpdated(AudioSource audio)
		{

		}
	}
}
