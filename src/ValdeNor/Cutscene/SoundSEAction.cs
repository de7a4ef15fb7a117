/*
 * Plays a labeled sound effect through the Adx2 sound utility when the clip is entered or
 * reverse-entered. It keeps the returned play handle so that pause, resume and destroy act on that
 * playback.
 */
namespace ValdeNor.Cutscene
{
	using UnityEngine;
	using System;
	using Utage;
	using CynoTra;

	/// <summary>
	/// TimeLine 布局内嵌的音效数据控制器【 AND 控制播放 CRI ADX2LE 的 SE 类型的音效】
	/// </summary>
	public sealed class SoundSEAction : TimelineAction
	{
		[SerializeField]
		private string seLabel;

		private CRI.Adx2.PlayInfo playInfo;
		private const string forRival = "_TEKI"; //仅用于对战角色【敌我双方】

		protected override void OnEnter()
		{
			if (string.IsNullOrEmpty(seLabel))
			{
				return;
			}
			string playerLabel = seLabel;
			ICutscenePlayer player = CutsceneUtility.GetPlayer(this.timelineData); if (player == null) return;
			int teamIndex = player.TeamIndex;
			// For timelines named with the act_ prefix and a player on team 1, the rival suffix
			// goes before the label's last underscore: se_hit_01 becomes se_hit_TEKI_01.
			if( ( ( UnityEngine.Object )this.timelineData).name.StartsWith("act_") && teamIndex == 1 )
			{
				int modifyPos = playerLabel.LastIndexOf('_'); 
				playerLabel = playerLabel.Insert(modifyPos, forRival);
			}
			this.playInfo = CRI.Adx2.SoundUtility.PlaySE(playerLabel);
		}


		//反向进入音效
		protected override void OnReverseEnter()
		{
			this.OnEnter();
		}

		public override void OnPause()
		{
			if (this.playInfo != null)
			{
				CRI.Adx2.SoundManager.Pause( this.playInfo );
			}

		}

		public override void OnResume()
		{
			if ( this.playInfo != null )
			{
				CRI.Adx2.SoundManager.Resume(this.playInfo);
			}
		}

		private void OnDestroy()
		{
			this.seLabel = null;
			if( this.playInfo != null )
			{
				// Destroying the action stops any playback still tracked, then clears the handle.
				CRI.Adx2.SoundManager.Stop(this.playInfo, -1f);
			}
			this.playInfo = null;
		}
	}

}
