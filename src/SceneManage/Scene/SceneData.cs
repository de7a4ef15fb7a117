/// <summary>
/// シーンデータ
/// </summary>
namespace SceneManage.Scene
{
    // シーンごとに共通でもたせたい情報
    public class SceneData : BaseSceneData
    {
        /// <summary>
        /// Both fields are set only by the constructor and exposed read-only through the overrides
        /// below.
        /// </summary>
        private Scenes prevScene;
        private Scenes[] prevAddScenes;

        /// <summary>
        /// Stores its arguments as given; prevAddScenes stays null when omitted, and only
        /// KeepPrevScene can be changed afterwards through its public setter.
        /// </summary>
        public SceneData(Scenes prevScene, Scenes[] prevAddScenes = null, bool keepPrevScene = false)
        {
            this.prevScene = prevScene;
            this.prevAddScenes = prevAddScenes;
            KeepPrevScene = keepPrevScene;
        }

        /// <summary>前のシーンの種類</summary>
        public override Scenes PrevScene { get { return prevScene; } }

        /// <summary>追加でロードされているシーンの種類</summary>
        public override Scenes[] PrevAddScenes { get { return prevAddScenes; } }

        /// <summary>表示しないシーンを同期する必要があるか</summary>
        public bool KeepPrevScene { get; set; }

    }
}
