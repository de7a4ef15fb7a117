/*
 * Side-menu entry that moves to the scene chosen in sceneType and greys itself out while that
 * scene is showing. Start fills content with a transition for that scene. It then watches the side
 * menu's current scene name and switches the button between its normal and disabled states.
 */
using VELBEVEX.Network;
using UnityEngine;
using UniRx;
using SceneManage;
using Game.Require;
using Scenes = SceneManage.Scene.Scenes;

namespace ValdeNor.Menu
{
    public class TransitSideMenu : SideMenuItem
    {
        [SerializeField]
        private Scenes sceneType;
        protected override void Start()
        {
            base.Start();

            content = () =>
            {
                // Story select opens at the chapter list by passing a StorySceneData in Chapter
                // mode.
                if (sceneType == Scenes.StorySelect)
                {
                    //ストーリー選択のデータを作成してチャプター一覧画面へ遷移
                    var storySceneData = new Story.StorySceneData(Story.StorySceneData.SelectMode.Chapter, Scenes.StorySelect);
                    DontDestroy<SceneLoader>.Instance.ChangeChildScenes(sceneType, storySceneData);
                }
                else if(sceneType == Scenes.Title)
                {
                    // Going to Title asks first in a yes/no dialog. Only a result of 1 calls
                    // ChangeScene; any other result leaves the scene as it is.
                    var popup = DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
                    popup.OpenYesNo(string.Empty, LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Menu.BackTitle),
                        LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.Yes), LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.Common.No))
                        .Subscribe(x =>
                        {
                            if (x == 1)
                            {
                                DontDestroy<SceneLoader>.Instance.ChangeScene(Scenes.Title, null, null);
                                
                            }
                        })
                        .AddTo(this);
                }
                else if (sceneType != Scenes.None)
                {
                    // Other scenes open as child scenes with no scene data; a sceneType of None
                    // makes the click do nothing.
                    DontDestroy<SceneLoader>.Instance
                            .ChangeChildScenes(sceneType, null, true);
                }
            };

            // ObserveEveryValueChanged checks the name every frame. It emits the current value
            // first and then each change, so the button state is also set at start.
            this.ObserveEveryValueChanged(_ => this.sideMenu.CurrentSceneName)
                .Subscribe(_ =>
                {
                    // The match uses the enum member name, so the scene name string must equal it.
                    // Example: with sceneType CardList and a current name of "CardList", the
                    // button is disabled.
                    if (this.sceneType.ToString() == this.sideMenu.CurrentSceneName)
                    {
                        this.ChangeButtonAnim(false);
                    }
                    else if (this.sceneType == Scenes.CardList &&
                            (this.sideMenu.CurrentSceneName == Scenes.CardDetails.ToString() || this.sideMenu.CurrentSceneName == Scenes.SkillTree.ToString()))
                    {
                        // The card list entry also stays disabled while CardDetails or SkillTree
                        // is showing.
                        this.ChangeButtonAnim(false);
                    }
                    else
                    {
                        this.ChangeButtonAnim(true);
                    }
                }
            )
            .AddTo(this);
        }
    }
}
