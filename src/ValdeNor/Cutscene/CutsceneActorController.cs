/*
 * Keeps two CutsceneTeam entries for a cutscene, each with a root point and a set of actors. Every
 * change re-places the team through CutsceneTeam.SetLocation, passing the shared displayCount,
 * actorLayer and untiSlowActor, so changing any of these means placing the teams again. teamIndex
 * chooses which team the camera-facing getters and the indexer read from. Init fills the root
 * points from a locator, while SetActor and Set change one team at a time.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
	/// <summary>カットシーンに出るアクターをチームごとに管理するクラス</summary>
	public class CutsceneActorController : MonoBehaviour
	{
		/// <summary>チーム(0:プレイヤー 1:ライバル)</summary>
		[SerializeField]
		private CutsceneTeam[] teams = { new CutsceneTeam(), new CutsceneTeam() };

		/// <summary>カットシーン中にアクターに設定するレイヤー</summary>
		[SerializeField]
		private int actorLayer = 0;

		/// <summary>スローエフェクトに反応せず等速にする</summary>
		[SerializeField]
		private bool untiSlowActor = false;

		/// <summary>表示するアクター数</summary>
		private int displayCount = 0;

		/// <summary>カメラの対象チーム</summary>
		private int teamIndex = 0;

		/// <summary>基準点を登録する</summary>
		/// <param name="locator">フィールドの基準点(ないときはnull)</param>
		public void Init(CutsceneActorLocator locator)
		{
			// Each team stands at its own locator; without one, the teams stand at the origin.
			for (int i = 0; i < teams.Length; i++) {
				// Unity's bool test treats a destroyed locator like null. The loop index i is
				// passed as the locator index, so team 0 takes locator 0.
				teams[i].rootPoint = locator ? locator.GetLocator(i) : null;
			}
		}

		/// <summary>チームにアクターを設定する</summary>
		/// <param name="team">チーム番号</param>
		/// <param name="actors">アクター(nullでチームを空にする)</param>
		public void SetActor(int team, ActorSystem.Actor[] actors)
		{
			// The team index is not checked, so a value outside 0 to teams.Length - 1 throws
			// IndexOutOfRangeException.
			teams[team].Actors = actors;
			teams[team].SetLocation(displayCount, actorLayer, untiSlowActor);
		}

		/// <summary>チームの基準点を差し替えて配置し直す</summary>
		/// <param name="team">チーム番号</param>
		/// <param name="rootPoint">基準点</param>
		public void Set(int team, Transform rootPoint)
		{
			teams[team].rootPoint = rootPoint;
			teams[team].SetLocation(displayCount, actorLayer, untiSlowActor);
		}

		/// <summary>チームを取得する</summary>
		public CutsceneTeam GetTeam(int team)
		{
			return teams[team];
		}

		/// <summary>全チームのアクターを配置し直す</summary>
		public void UpdateActorLocation()
		{
			for (int i = 0; i < teams.Length; i++) {
				teams[i].SetLocation(displayCount, actorLayer, untiSlowActor);
			}
		}

		/// <summary>全チームのアクターを元の設定に戻して外す</summary>
		public void Clear()
		{
			for (int i = 0; i < teams.Length; i++) {
				teams[i].Clear();
			}
		}

		/// <summary>チームのアクターのIKをリセットする</summary>
		public void ResetActorIK(int team)
		{
			var actors = teams[team].Actors;
			// Unity's bool test skips missing or destroyed actors and actors built without an IK
			// module.
			for (int i = 0; i < actors.Length; i++) {
				if (actors[i] && actors[i].IK) {
					actors[i].IK.Reset();
				}
			}
		}

		/// <summary>対象チームの基準点(カメラの基準になる)</summary>
		public Transform GetCenterPoint()
		{
			return teams[teamIndex].rootPoint;
		}

		/// <summary>対象チームのアクター一覧</summary>
		public ActorSystem.Actor[] GetActors()
		{
			return teams[teamIndex].Actors;
		}

		/// <summary>対象チームの指定インデックスのアクター(範囲外ならnull)</summary>
		public ActorSystem.Actor this[int index]
		{
			// The range check lives in CutsceneTeam's indexer; this one only picks the team.
			get { return teams[teamIndex][index]; }
		}

		/// <summary>表示するアクター数、設定すると配置し直す</summary>
		public int DisplayCount
		{
			set
			{
				// There is no getter. Setting the value always re-places both teams, even when it
				// has not changed.
				displayCount = value;
				UpdateActorLocation();
			}
		}

		/// <summary>カメラの対象チーム</summary>
		public int TeamIndex
		{
			get { return teamIndex; }
			// The new value is neither checked nor applied here; an invalid index throws on the
			// next GetCenterPoint, GetActors or indexer call.
			set { teamIndex = value; }
		}
	}
}
