/*
 * Carries an event ID, and optionally a reward, between scenes, passing the previous scene and any
 * earlier added scenes to SceneData with a fixed false flag.
 */
using SceneManage.Scene;
using ValdeNor.UI;

namespace ValdeNor
{
    namespace Menu
    {
        /// <summary>
        /// イベントシーン遷移データ
        /// </summary>
        public class EventSceneData : SceneData
        {
            public EventSceneData(int eventId, Scenes prevScene, Scenes[] prevAddScenes = null) : base(prevScene, prevAddScenes, false)
            {
                EventId = eventId;
            }

            // イベントID
            public int EventId { get; private set; }

            // 報酬データ
            public RewardData Reward { get; set; }
        }
    }
}
