/*
 * Plays a camera animation clip through a CameraAnimationBinder. OnEnter, which reverse enter also
 * uses, hands the binder the clip, the near/far and FOV flags and a focus offset read from an
 * actor bone, and may switch the player's team. OnUpdated feeds the binder a normalized time, and
 * OnExit clears its clip.
 */
using UnityEngine;
using UnityEngine.Serialization;

using ValdeNor.Common;
using ValdeNor.ActorSystem;
using CynoTra;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// カメラアニメーション再生アクション.
	/// </summary>
	public sealed class CameraAnimationAction : TimelineAction<CameraAnimationBinder>
	{
		/// <summary>再生するカメラアニメーション.</summary>
		public AnimationClip clip;

		/// <summary>注目キャラとするポイントデータ.ActorIndexではなくターゲット対応していないので相対対応するには拡張必須.</summary>
		public ActorPointData focusActorPoint;

		/// <summary>チームを同時に変更するか.</summary>
		public bool changeTeam;

		/// <summary>チームID.</summary>
		[FormerlySerializedAs("teamId")]
        public int teamIndex;

		/// <summary>Near/Farを再生対象にするか.</summary>
		public bool nearFarEnabled = true;

		/// <summary>FOVを使用して再生するか.</summary>
		public bool fovEnabled = true;

		/// <summary>Intro開始時に呼ばれる.</summary>
		protected override void OnEnter(CameraAnimationBinder binder)
		{
			// 再生するクリップを設定.
			binder.Clip = clip;
			binder.nearFarEnabled = nearFarEnabled;
			binder.fovEnabled = fovEnabled;
			// The offset is computed once here and is not refreshed during the item.
			binder.focusOffset = GetActorOffset();

			// カメラアニメーションでチームを切り替える時は切り替え.
			var player = CutsceneUtility.GetPlayer(timelineData);
			// The team changes only when changeTeam is set and a player exists; leaving the item
			// does not restore it.
			if (changeTeam && player != null)
			{
				player.TeamIndex = teamIndex;
			}
		}

		/// <summary>Intro終了時に呼ばれる.</summary>
		protected override void OnExit(CameraAnimationBinder binder)
		{
			binder.Clip = null;
		}

		/// <summary>Intro逆再生開始時に呼ばれる.</summary>
		protected override void OnReverseEnter(CameraAnimationBinder binder)
		{
			OnEnter(binder);
		}

		/// <summary>Intro逆再生終了時に呼ばれる.</summary>
		protected override void OnReverseExit(CameraAnimationBinder binder)
		{
			OnExit(binder);
		}

		protected override void OnUpdated(CameraAnimationBinder binder)
		{
			// After the base update, NormalizedTime is RunningTime divided by duration: 1.5 into
			// an item lasting 3 gives 0.5.
			base.OnUpdated(binder);

			// 正規化した時間を取得.
			binder.NormalizedTime = RunningTime / duration;
		}

		/// <summary>
		/// アクターからの相対オフセットを取る.
		/// </summary>
		private Vector3 GetActorOffset()
		{
			// ActorPointDataが設定されていればそこからオフセットを取る.
			if (focusActorPoint.actorIndex >= 0 && !string.IsNullOrEmpty(focusActorPoint.name))
			{
				// Reached only with a non-negative actorIndex and a point name; otherwise the
				// offset is zero.
				var player = CutsceneUtility.GetPlayer(timelineData);
				if (player != null)
				{
					var actor = player.GetActor(focusActorPoint.actorIndex);
					var point = actor ? actor.Skeleton[focusActorPoint.name] : null;
					if (point)
					{
						return actor.Skeleton.GetScaleOffsetOnTPose(point);
					}
				}
			}
			// Zero whenever the player, the actor or the bone cannot be found.
			return Vector3.zero;
		}
	}
}
