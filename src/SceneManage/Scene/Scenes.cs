/*
 * Scene-switching contract and the scene identifiers it takes.
 */
namespace SceneManage.Scene {
	interface IScene 
	{
		Scenes CurrentScene {
			get;
		}

		void ChangeScene(Scenes changeScene,Scenes[] addScenes,SceneData sceneData);
		void AddScene(Scenes addScene, SceneData sceneData);
		void SetSceneData(Scenes sceneName, SceneData sceneData);
	}

	/// <summary> シーン名 </summary>
	public enum Scenes
	{
		None = -1, //初期化(待機)用の値

		Boot,
		Title,
		Menu ,
		Home,
		MusicSelect,
		TeamSelect,
		DanceBattle,
		DanceBattleResult,
		StorySelect,
		Story,
		DancerTop,
		DancerDetails,
		TeamFormation,
		CardList,
		CardDetails,
		SkillTree,
		SoulLink,
		Gacha,
		/// <summary>
		/// Explicit values make numeric order differ from declaration order: Gacha is 17, these are
		/// 24 and 25, DressingRoom restarts at 18 through Mission at 23, and EventTop resumes at
		/// 26, so no two names share a value.
		/// </summary>
		GachaProduction = 24,
		GachaResult = 25,
		DressingRoom = 18,
		ItemList,
		Shop,
		TimingAdjustment,
		Errand,
		Mission,
		EventTop = 26,
		EventExchange,
		EventMission
	}
}
