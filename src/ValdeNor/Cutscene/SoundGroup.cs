/*
 * Binds a timeline group to an AudioSource, which is either assigned directly or found on
 * initialization as an active scene AudioSource whose object name matches m_soundName. SoundTrack
 * reads it through sound.
 */
namespace ValdeNor.Cutscene
{
	using UnityEngine;
	using Utage;
	using CynoTra;
	using System;

	/// <summary>
	/// 声音的轨道组
	/// </summary>
	/// <remarks>
	/// 负责关联音频播放器
	/// </remarks>
	public sealed class SoundGroup : TimelineGroup
	{
		//声音实体
		[SerializeField] AudioSource	m_sound;
		//声音名称
		[SerializeField] string			m_soundName;

		//初始化时机
		protected override void OnInitialize()
		{
			if ( m_sound == null && !string.IsNullOrEmpty(m_soundName))
			{
				// Array.Find returns null when no name matches, which leaves the group
				// uninitialized.
				m_sound = Array.Find( FindObjectsOfType<AudioSource>() , ( AudioSource i ) => { return i.name == m_soundName; } );
			}
			base.OnInitialize();
		}

		//实体是否已经初始化
		public override bool IsInitialized
		{
			get{ return (m_sound != null);}
		}

		public AudioSource sound
		{
			get
			{
				return m_sound;
			}
		}

		public override object Entity
		{
			get{ return m_sound; }
		}
	}
}
