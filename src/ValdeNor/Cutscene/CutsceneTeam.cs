/*
 * Holds one team's actors and, for each, a snapshot of its active state, layer, slow setting and
 * auto-blink taken when the actors are assigned. Clear restores those snapshots and empties the
 * team; assigning new actors clears the old ones first. SetActive and SetLocation put every actor
 * at rootPoint, or the origin, turned 180 degrees, and show only the first displayCount.
 * SetLocation also sets layer and slow setting, turns off auto-blink and resets any Spring
 * component.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
	/// <summary>カットシーンでのチーム分け設定クラス</summary>
	[System.Serializable]
	public class CutsceneTeam
	{
		/// <summary>アクターの初期化情報</summary>
		private struct ActorSettings
		{
			public bool		active;
			public int		layer;
			public bool		unslow;
			public bool		autoBlink;

			public ActorSettings(ActorSystem.Actor actor)
			{
				// Each element must be non-null, since the snapshot reads it.
				active		= actor.gameObject.activeSelf;
				layer		= actor.gameObject.layer;
				unslow		= actor.Dance.Unslow;
				autoBlink	= actor.Facial.Blink.IsAutoBlink;
			}

			public void Restore(ActorSystem.Actor actor)
			{
				// Null entries are skipped when restoring.
				if (actor == null) {
					return;
				}

				actor.gameObject	.SetActive	(active);
				actor				.SetLayer	(layer);
				actor.Dance			.Unslow		= unslow;
				actor.Facial.Blink	.IsAutoBlink= autoBlink;
			}
		}
		//------------------------------------------------------------------

		/// <summary>アクターの初期化情報</summary>
		private ActorSettings[] actorSettings;

		/// <summary>キャラ配置の基準点</summary>
		public Transform rootPoint;

		/// <summary>所属アクター</summary>
		private ActorSystem.Actor[] actors = kEmpty;

		/// <summary>アクターリストの取得/設定</summary>
		public ActorSystem.Actor[] Actors
		{
			get { return actors; }
			set
			{
				// The previous actors get their saved settings back before being replaced.
				Clear();
				// Any non-null array, including an empty one, is taken; null leaves the team empty
				// after Clear.
				if (value != null && value.Length >= 0) {
					actors			= value;
					actorSettings	= System.Array.ConvertAll(actors, (i) => new ActorSettings(i));
				}
			}
		}

		/// <summary>指定インデックスのアクター取得</summary>
		/// <param name="index">取得インデックス</param>
		/// <returns>指定インデックスのアクター</returns>
		public ActorSystem.Actor this[int index]
		{
			// Out-of-range indices return null instead of throwing.
			get { return 0 <= index && index < actors.Length ? actors[index] : null; }
		}

		/// <summary>所属アクターカウント</summary>
		public int Length { get { return actors == null ? 0 : actors.Length; } }

		/// <summary>所属アクターを初期化する</summary>
		public void Clear()
		{
			Restore();
			// A shared empty array keeps actors non-null so loops and Length work.
			actors = kEmpty;
			actorSettings = null;
		}

		/// <summary>アクター設定を元に戻す</summary>
		private void Restore()
		{
			// Relies on actorSettings running parallel to actors; for an empty team nothing is
			// read.
			for (int i = 0; i < actors.Length; i++) {
				actorSettings[i].Restore(actors[i]);
			}
		}

		/// <summary>アクター配置設定</summary>
		/// <param name="displayCount">有効にする数</param>
		public void SetActive(int displayCount)
		{
			// Only the first displayCount actors are shown; with 3 actors and a count of 2, the
			// third is hidden.
			for (int i = 0; i < actors.Length; i++) {
				var actor = actors[i];
				var actorTransform = actor.transform;
				// 基準位置を設定
				if (rootPoint) {
					actorTransform.position = rootPoint.position;
					// Actors face opposite the root's forward, e.g. root yaw 30 gives actor yaw
					// 210.
					actorTransform.rotation = rootPoint.rotation * Quaternion.Euler(0f, 180f, 0f);
				} else {
					actorTransform.position = Vector3.zero;
					actorTransform.rotation = Quaternion.Euler(0f, 180f, 0f);
				}

				// 数だけ表示
				actor.gameObject.SetActive(i < displayCount);
			}
		}

		/// <summary>アクター設定</summary>
		/// <param name="displayCount">有効にする数</param>
		/// <param name="layer">設定するレイヤー</param>
		/// <param name="untiSlowActor">スローエフェクトに反応せず等速にする</param>
		public void SetLocation(int displayCount, int layer, bool untiSlowActor)
		{
			for (int i = 0; i < actors.Length; i++) {
				var actor = actors[i];
				var actorTransform = actor.transform;
				// 数だけ表示
				actor.gameObject.SetActive(i < displayCount);
				actor.SetLayer(layer);

				actor.Dance.Unslow					= untiSlowActor;
				// Auto-blink stays off for the cutscene; Clear brings back the saved value.
				actor.Facial.Blink.IsAutoBlink		= false;

				// 基準位置を設定
				if (rootPoint) {
					actorTransform.position = rootPoint.position;
					actorTransform.rotation = rootPoint.rotation * Quaternion.Euler(0f, 180f, 0f);
				} else {
					actorTransform.position = Vector3.zero;
					actorTransform.rotation = Quaternion.Euler(0f, 180f, 0f);
				}

				// 髪やヒレのリセット
				if (actor.Spring) {
					// Only actors that have a Spring component are reset.
					actor.Spring.Reset(10);
				}
			}
		}

		/// <summary>
		/// Shared empty array used for an empty team.
		/// </summary>
		private static readonly ActorSystem.Actor[] kEmpty = new ActorSystem.Actor[0];
	}
}
