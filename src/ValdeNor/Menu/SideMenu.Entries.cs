using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Transfer;
using ValdeNor.UI;
using Scenes = SceneManage.Scene.Scenes;

namespace ValdeNor.Menu
{
    public partial class SideMenu
    {
        /// <summary>
        /// What the Menu scene held: this menu is opened by the header's side menu button, and its
        /// buttons hold one entry a screen, the popups of the player's profile and the options, and
        /// the way back to the title. Set here as the scene file would, where it set none.
        /// </summary>
        internal void Build(Menu menu)
        {
            if (buttonBase.GetComponentInChildren<SideMenuItem>(true) != null) return;
            Destroy(sideMenuButton.gameObject);
            sideMenuButton = (Button)typeof(Common.MenuCommonActions).GetField("sideMenuButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu.CommonActionControl);
            // Closed at first: the buttons lie on the content, which slides in when opened.
            buttonBase.SetParent(content, false);
            content.gameObject.SetActive(false);
            closeButton.gameObject.SetActive(false);
            foreach (var scene in new[] { Scenes.Home, Scenes.StorySelect, Scenes.TeamSelect, Scenes.DancerTop, Scenes.TeamFormation, Scenes.CardList, Scenes.Gacha, Scenes.Mission, Scenes.ItemList, Scenes.Shop })
            {
                Entry<TransitSideMenu>(scene.ToString(), "sceneType", scene);
            }
            Entry<PopupSideMenuCustom>("rename", "menu", menu, "sideMenuEvent", PopupSideMenuEvent.Rename, "popupPrefab", Resources.Load<ResistUserNamePopup>("UI/ResistUserNamePopup"));
            Entry<PopupSideMenuCustom>("changeTitle", "menu", menu, "sideMenuEvent", PopupSideMenuEvent.ChangeTitle, "popupPrefab", Resources.Load<TitleListPopup>("UI/TitleListPopup"));
            Entry<PopupSideMenuCustom>("policy", "menu", menu, "sideMenuEvent", PopupSideMenuEvent.Policy, "popupPrefab", Resources.Load<VariousTermsPopup>("UI/VariousTermsPopup"));
            Entry<PopupSideMenuCustom>("inquiry", "menu", menu, "sideMenuEvent", PopupSideMenuEvent.Inquiry, "popupPrefab", Resources.Load<InquiryPopup>("UI/InquiryPopup"));
            Entry<PopupSideMenu>("transfer", "popupPrefab", Resources.Load<TransferSettingPopup>("UI/TransferSettingPopup"));
            Entry<PopupSideMenu>("option", "popupPrefab", Resources.Load<OptionPopup>("UI/OptionPopup"));
            Entry<TransitSideMenu>("Title", "sceneType", Scenes.Title);
        }

        /// <summary>An entry under the buttons: its button (with the animator it triggers) and its fields by name.</summary>
        private void Entry<T>(string name, params object[] fields) where T : SideMenuItem
        {
            var item = new GameObject(name).AddComponent<T>();
            item.transform.SetParent(buttonBase, false);
            var button = new GameObject("button").AddComponent<Button>();
            button.gameObject.AddComponent<Animator>();
            button.transform.SetParent(item.transform, false);
            var values = new object[] { "sideMenu", this, "button", button }.Concat(fields).ToArray();
            for (int i = 0; i < values.Length; i += 2)
            {
                for (var type = typeof(T); type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    type.GetField((string)values[i], BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)?.SetValue(item, values[i + 1]);
                }
            }
        }
    }
}
