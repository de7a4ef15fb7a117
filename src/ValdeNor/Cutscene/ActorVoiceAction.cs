/*
 * Plays a voice line for the actor on enter and when a reverse-played Intro ends, naming it by
 * SoundLabel, the actor's character id and the voice id. Each handle is also published to
 * DanceBattleMain.LastKillerTrickVoice. OnDestroy stops the handle this instance last started.
 */
using System;
using CRI.Adx2;
using ValdeNor.ActorSystem;
using ValdeNor.DanceBattle;
using CynoTra;
using UnityEngine;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// 
	/// モーション分岐からモーションが出された可能性があるアクション
	/// 
	/// </summary>
	public sealed class ActorVoiceAction : ActorActionBase<Actor, TimelineItemDivisionData>
	{
		#region VoiceData
		[Serializable]
		public class VoiceData
		{
			[SerializeField]
			private string soundLabel;

			[SerializeField]
			private int id;

			[SerializeField]
			private bool oneShot;

			public string SoundLabel => soundLabel;
			public int ID => id;
			public bool OneShot => oneShot;

			public void SetLabel(string label) { soundLabel = label;  }
			public void SetID(int id) { this.id = id;  }
			public void SetOneShot(bool flag) { oneShot = flag;  }
		}
		#endregion

		/// <summary>ボイスデータ.</summary>
		[SerializeField]
		private ActorVoiceAction.VoiceData voiceData = new ActorVoiceAction.VoiceData();

		private PlayInfo playInfo = null;

		protected override void OnEnter(Actor actor)
		{
			// Without a label nothing plays, and the shared handle is left unchanged.
			if (string.IsNullOrEmpty(voiceData.SoundLabel))
			{
				return;
			}

			// Example: label "S", character id 4 and ID 21 give "S_C004_021".
			var label = string.Format(voiceData.SoundLabel + "_C{0:D3}_{1:D3}", actor.Context.CharaId, voiceData.ID);
			playInfo = SoundManager.PlayVoice(label);
			// This static slot holds only the latest handle from any instance.
			DanceBattleMain.LastKillerTrickVoice = playInfo;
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
