/*
 * Menu child scene for a character's costumes, in either the change-costume or the dressing-room
 * mode. Init reads the character ID and mode from the scene data, then sets the title and the
 * selector ID. Change-costume mode loads the actor animation and initializes the controller with
 * the character ID. Dressing-room mode first requests the character's costumes over the network
 * and initializes the controller with that response. In both modes, base.Init runs only after the
 * controller's init finishes, so the end event waits for the data.
 */
using System;
using VELBEVEX.Network;
using ValdeNor.Dancer;
using ValdeNor.LocalizeText;
using ValdeNor.Scenario;
using SceneManage.Scene;
using UniRx;
using UnityEngine;

namespace ValdeNor.Menu
{
    public class DressingRoom : MenuChildScene
    {
        [SerializeField]
        private DressingRoomController dressingRoomController;

        private int characterID = 1;
        private DressingRoomType roomType;

        public override void Init(Action initEndEvent = null)
        {
            // Without scene data of this type, characterID stays 1 and roomType keeps its default
            // enum value.
            if (SceneData != null && SceneData is DressingRoomSceneData)
            {
                var data = (DressingRoomSceneData) SceneData;
                characterID = (int) data.CharacterID;
                roomType = data.dressingRoomType;
            }
            
            title = roomType == DressingRoomType.ChangeCostume ? 
                LocalizeTextManager.GetText(TextType.DressingRoom.ChangeCostumeTitle) : 
                LocalizeTextManager.GetText(TextType.DressingRoom.DressingRoomTitle);
            
            MenuController.SetTitle(title, description);
            // The selector ID follows the mode: "F" for change costume, "E" otherwise.
            selectorID = roomType == DressingRoomType.ChangeCostume ? "F" : "E";

            switch (roomType)
            {
                case DressingRoomType.ChangeCostume:
                    dressingRoomController.LoadActorAnimation().Subscribe(_ =>
                    {
                        dressingRoomController.Init(characterID, roomType, () =>
                        {
                            base.Init(initEndEvent);
                        });
                    }).AddTo(this);
                    break;
                case DressingRoomType.DressingRoom:
                    var request = new DancerCostume(characterID);
                    request.OnRequestAsObservable<DancerCostume>().Subscribe(nwData =>
                    {
                        dressingRoomController.LoadActorAnimation().Subscribe(_ =>
                        {
                            dressingRoomController.Init(nwData.ResponseData, roomType, () =>
                            {
                                base.Init(initEndEvent);
                            }, 1);
                        }).AddTo(this);
                    }).AddTo(this);
                    break;
            }
            
            // Opens the skill tree for the card ID of the costume cell that the controller
            // currently holds.
            dressingRoomController.SkillTreeButtonClick()
                .Subscribe(_ =>
                {
                    var data = new SkillTreeSceneData(dressingRoomController.GetCostumeContent().CardID,
                        Scenes.SkillTree, null);
                    ChangeChildScene(Scenes.SkillTree, data);
                }).AddTo(this);
        }

        private void OnDestroy()
        {
            dressingRoomController = null;
        }
    }
}
