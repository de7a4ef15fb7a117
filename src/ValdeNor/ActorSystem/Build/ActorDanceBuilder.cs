/*
 * Adds the dance module to an actor by loading one dance context from a fixed path. Build loads it
 * synchronously through Resources, and yBuildAsync loads it through AssetLoader; both routes end
 * in OnContextLoaded, which creates a dance controller on the skeleton object. It needs
 * work.skeleton, which the core builder sets, to exist already.
 */
using ValdeNor.ActorSystem.DanceModule;
using System.Collections;
using VELBEVEX.AssetBundle;
using UnityEngine;
using UniRx;

namespace ValdeNor.ActorSystem.Build
{
	/// <summary>
	/// ダンス構築
	/// </summary>
	public class ActorDanceBuilder : ActorModuleBuilder
	{
		//------------------------------------------------------------------------
		/// <summary>
		/// リソースパス
		/// </summary>
		const string kDanceContextResourcePath = "Actor/Settings/ActorDanceContext";

		public ActorDanceBuilder(ActorBuildWork work) : base(work) { }

		public override void Build(ActorContext.Option option = null)
		{
			//----------------------------------------
			// ロード
			var danceContext = Resources.Load<ActorDanceContext>(kDanceContextResourcePath);
			OnContextLoaded(danceContext);
			//----------------------------------------
		}

		public override IEnumerator yBuildAsync(ActorContext.Option option = null)
		{
			//----------------------------------------
			// ロード
			return AssetLoader.LoadAsObservable<ActorDanceContext>(
				kDanceContextResourcePath, true, null
			).Do(
				asset =>
				{
					OnContextLoaded(asset);
				}
			).ToYieldInstruction();
			//----------------------------------------
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// コンテキストの読み込み完了
		/// </summary>
		void OnContextLoaded(ActorDanceContext danceContext)
		{
			// A missing context is logged and no controller is created, so the actor has no dance
			// support but the build goes on.
			if (danceContext == null)
			{
				Debug.LogErrorFormat("DanceContext not found : {0}", kDanceContextResourcePath);
				return;
			}

			ActorDanceController.Create(
				work.skeleton.gameObject,
				work.skeleton,
				danceContext
			);
		}
	}
}
