/*
 * Scene data that carries a CharacterID, passing the previous scene and the optional added scenes
 * to SceneData with a fixed false third argument.
 */
using CommonEnums;
using SceneManage.Scene;

namespace ValdeNor.Menu
{
    public class SoulLinkSceneData : SceneData
    {
        private CharacterID characterID;
        public CharacterID CharacterID => characterID;

        public SoulLinkSceneData(CharacterID characterID, Scenes prevScene, Scenes[] prevAddScenes = null) : base(prevScene, prevAddScenes, false)
        {
            this.characterID = characterID;
        }
    }
}
