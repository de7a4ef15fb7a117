/*
 * Carries the character ID and the room type into the costume-selection scene, and passes the
 * previous scene and any additional scenes to the SceneData base, always with false as the third
 * argument.
 */
using CommonEnums;
using SceneManage.Scene;

namespace ValdeNor.Menu
{
    /// <summary>
    /// 衣装選択画面に渡すシーンデータ
    /// </summary>
	public class DressingRoomSceneData : SceneData
	{
        public DressingRoomSceneData(CharacterID characterID, DressingRoomType roomType,
                       Scenes prevScene, Scenes[] prevAddScenes = null)
            : base(prevScene, prevAddScenes, false)
        {
            CharacterID = characterID;
            dressingRoomType = roomType;
        }

        public CharacterID CharacterID { get; private set; }
        public DressingRoomType dressingRoomType { get; private set; }
    }
}
