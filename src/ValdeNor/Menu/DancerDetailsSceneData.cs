/*
 * Carries the dancer that DancerDetails opens with, which is fixed at construction, and the tab to
 * open on, which can be set later. The previous-scene arguments are passed to SceneData.
 */
using SceneManage.Scene;
using UnityEngine;

namespace ValdeNor.Menu
{
    public class DancerDetailsSceneData : SceneData
    {
        private CommonEnums.CharacterID characterID;
        public DancerDetailsSceneData(CommonEnums.CharacterID characterID, Scenes prevScene, Scenes[] prevAddScenes = null) : base(prevScene, prevAddScenes)
        {
            this.characterID = characterID;
        }

        public CommonEnums.CharacterID CharacterID
        {
            get
            {
                return characterID;
            }
        }

        /// <summary>
        /// Holds the enum's zero value until it is set.
        /// </summary>
        private DancerDetailsType dancerDetailsType;
        public DancerDetailsType DancerDetailsType
        {
            get
            {
                return dancerDetailsType;
            }
            set
            {
                dancerDetailsType = value;
            }
        }
    }
}
