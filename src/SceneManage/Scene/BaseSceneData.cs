/*
 * Abstract base that makes scene data expose the previous scene and the scenes loaded additively
 * alongside it.
 */
namespace SceneManage.Scene
{
    public abstract class BaseSceneData
    {
        /// <summary>前のシーンの種類</summary>
        public abstract Scenes PrevScene { get; }

        /// <summary>追加でロードされているシーンの種類</summary>
        public abstract Scenes[] PrevAddScenes { get; }

    }
}
