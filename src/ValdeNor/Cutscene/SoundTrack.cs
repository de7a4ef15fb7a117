/*
 * Binds a timeline track to its parent SoundGroup's AudioSource at initialization and releases it
 * on termination.
 */
using System;
using Utage;
using UnityEngine;
using CynoTra;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 声音控制的轨道
	/// </summary>
	public sealed class SoundTrack : TimelineTrack
	{
		//音乐源
		private AudioSource audioSource;
		//音乐名称
		private string soundName;

		//初始化时机
		protected override void OnInitialize()
		{
			if (audioSource == null)
			{
				// A parent that is not a SoundGroup leaves audioSource null, so IsInitialized
				// stays false.
				SoundGroup group = parent as SoundGroup;
				audioSource = (group != null) ? group.sound : null;
			}
			base.OnInitialize();
		}

		//已经初始化是否成功
		public override bool IsInitialized
		{
			get{ return (audioSource != null);}
		}

		//终止时机
		protected override void OnTerminate()
		{
			base.OnTerminate();
			audioSource = null;
		}

		public override object Entity
		{
			get{ return audioSource; }
		}

	}
}
