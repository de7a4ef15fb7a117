/*
 * Carries the chosen item IDs and the auto-play flag from team selection to the next scene and
 * back. The previous-scene information goes to the SceneData base class.
 */
using SceneManage.Scene;
using System;

namespace ValdeNor.Menu
{
    [Serializable]
    public class TeamSelectData : SceneData
    {
        /// <summary>
        /// 選択アイテム
        /// </summary>
        private int[] selectItems;

        /// <summary>
        /// オート使用
        /// </summary>
        private bool autoPlay = false;

        /// <summary>
        /// selectItems may be null when nothing was chosen. Team selection restores the items only
        /// when autoPlay is false.
        /// </summary>
        public TeamSelectData(int[] selectItems, bool autoPlay, Scenes prevScene, Scenes[] prevAddScenes = null) : base(prevScene, prevAddScenes)
        {
            this.selectItems = selectItems;

            this.autoPlay = autoPlay;
        }
        /// <summary>
        /// Drops the reference to the item ID array when the object is finalized.
        /// </summary>
        ~TeamSelectData()
        {
            this.selectItems = null;
        }

        /// <summary>
        /// 選択アイテムを取得
        /// </summary>
        /// <returns></returns>
        public int[] SelectItems
        {
            get
            {
                return this.selectItems;
            }
        }

        /// <summary>
        /// オート使用状況を取得
        /// </summary>
        public bool AutoPlay
        {
            get
            {
                return this.autoPlay;
            }
        }
    }
}
