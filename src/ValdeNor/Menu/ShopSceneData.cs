/*
 * Scene data for opening the shop, carrying whether the item tab should be selected, along with
 * the scene to return to and any scenes added on return, which the base class stores.
 */
namespace ValdeNor.Menu
{
    public class ShopSceneData : SceneManage.Scene.SceneData
    {
        /// <summary>アイテムタブを選択するか</summary>
        public bool IsSelectItemTab { get; private set; }

        /// <summary>
        /// このシーンデータのコンストラクタ
        /// </summary>
        /// <param name="isSelectItemTab">アイテムタブを選択するか</param>
        /// <param name="prevScene">戻り先シーン</param>
        /// <param name="prevAddScenes">戻り時に追加で表示するシーン</param>
        public ShopSceneData(bool isSelectItemTab, SceneManage.Scene.Scenes prevScene, SceneManage.Scene.Scenes[] prevAddScenes = null) : base(prevScene, prevAddScenes, false)
        {
            IsSelectItemTab = isSelectItemTab;
        }
    }
}
