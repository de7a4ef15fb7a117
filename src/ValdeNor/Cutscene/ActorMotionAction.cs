/*
 * Plays an animation clip on an actor's dance controller in step with the timeline. OnEnter, which
 * reverse enter also uses, assigns the clip and rewinds it to time 0. OnUpdated sets the
 * controller time to RunningTime each frame. Both methods do nothing while the cutscene player is
 * in the background.
 */
using UnityEngine;

using ValdeNor.ActorSystem.DanceModule;
using CynoTra;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// モーション用アクション.
	/// </summary>
	public sealed class ActorMotionAction : TimelineAction<ActorDanceController>
	{
		[SerializeField]
		private AnimationClip m_animationClip;

		/// <summary>
		/// <para>Enter時に処理されるメソッド.</para>
		/// 初回のみの処理.
		/// トラック開始時に一度だけ処理したいものを入れる.
		/// </summary>
		protected override void OnEnter(ActorDanceController dance)
		{
			// バックグラウンドではリターン.
			var player = CutsceneUtility.GetPlayer(timelineData);
			if(player.IsBackground)
			{
				return;
			}

			dance.Clip = m_animationClip;
			dance.Time = 0f; // 必ず先頭から始まるように.
		}

		/// <summary>
		/// 逆再生開始時に呼ばれる.
		/// </summary>
		protected override void OnReverseEnter(ActorDanceController dance)
		{
			// 初期化はOnEnterと一緒.
			OnEnter(dance);
		}

		/// <summary>
		/// <para>毎フレーム呼ばれるメソッド.</para>
		/// 基本処理。
		/// 一連の流れのループしてほしい処理を入れる。
		/// アニメーションはこの処理で入れる。
		/// </summary>
		protected override void OnUpdated(ActorDanceController dance)
		{
			// バックグラウンドではリターン.
			var player = CutsceneUtility.GetPlayer(timelineData);
			if (player.IsBackground)
			{
				return;
			}

			// モーションが変わっていないことを念のためチェック.
			if (m_animationClip && dance.Clip != m_animationClip)
			{
				dance.Clip = m_animationClip;
			}

			// Time follows the timeline's running time directly rather than advancing on its own.
			dance.Time = RunningTime;
		}
	}
}
