/*
 * Plays one voice line for an actor when the Intro starts, and again when a reverse-played Intro
 * ends. The label is the serialized prefix followed by the actor's character id hash and the voice
 * id, each padded to three digits. "_1" is added when HonorificRelativeList.Honorific returns true
 * for this actor and the actor at targetIndex. The playback handle is kept only so that OnDestroy
 * can stop it.
 */
using System;
using CRI.Adx2;
using ValdeNor.ActorSystem;
using CynoTra;
using UnityEngine;
using ValdeNor.Common;
using CommonEnums;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 
	/// モーション分岐からモーションが出された可能性があるアクション
	/// 
	/// </summary>
	public sealed class ActorDemoVoiceAction : ActorActionBase<Actor, TimelineItemDivisionData>
	{
		#region VoiceData
		[Serializable]
		public class VoiceData 
		{
			[SerializeField]
			private string label;

			[SerializeField]
			private int id;

			public int ID => id;
			public string Label => label;

			public void SetLabel(string label)
			{
				this.label = label;
			}
			public void SetID(int id)
			{
				this.id = id;
			}
		}
		#endregion  
		/// <summary>ボイスID.</summary>
		[SerializeField]
		private ActorDemoVoiceAction.VoiceData voiceData = new ActorDemoVoiceAction.VoiceData();

		[SerializeField]
		private int targetIndex;

		private PlayInfo playInfo = null;
		/// <summary>
		/// Example: prefix "P", hash 5 and ID 12 format to "P_C005_012".
		/// </summary>
		private const string labelVoiceFormat = "_C{0:D3}_{1:D3}";

		protected override void OnInitialize(Actor actor)
		{
			base.OnInitialize(actor);
		}

		/// <summary>
		/// Intro開始時に呼ばれる.
		/// </summary>
		protected override void OnEnter(Actor actor)
		{
			// まだシリアライズしてないデータはリターン.
			if (0 >= voiceData.ID)
			{
				return;
			}

			// トラック区間かどうかはトラックで判断, 再生すること.
			var player = CutsceneUtility.GetPlayer(timelineData);
			var targetActor = player.GetActor(targetIndex);
			// targetIndex selects the other actor on the cutscene player; the honorific check
			// compares the two character ids.
			var isHonor = HonorificRelativeList.Honorific((CharacterID)actor.Context.CharaId, (CharacterID)targetActor.Context.CharaId);

			var label = string.Format(voiceData.Label + labelVoiceFormat, actor.Context.CharaId.GetHashCode(), voiceData.ID);
			if (isHonor)
			{
				label += "_1";
			}
		
			// A repeated OnEnter overwrites playInfo, so only the latest handle is stopped on
			// destroy.
			playInfo = SoundUtility.PlayVoice(label);
		}

		/// <summary>
		/// 逆再生Intro終了時に呼ばれる.
		/// </summary>
		protected override void OnReverseExit(Actor actor)
		{
			OnEnter(actor);
		}

		private void OnDestroy()
		{
			// 音声停止
			voiceData = null;

			if (playInfo != null)
			{
				SoundManager.Stop(playInfo, 0.3f);
			}
			playInfo = null;
		}
	}
}
