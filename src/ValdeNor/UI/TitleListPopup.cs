/*
 * Popup listing the player's titles; its int result is the chosen title ID. Initialize clones a
 * hidden template entry for each title and marks the current one, and UserBaseInfo waits for
 * IsLoaded before opening the popup. Clicking an entry moves the selection. The decide button
 * emits the selected ID and completes, and the close button only completes; both act after the
 * close animation.
 */
using System.Collections.Generic;
using System.Linq;
using VELBEVEX.Network;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class TitleListPopup : PopupBaseCustom<int>
    {
        [SerializeField]
        private Button decideButton;
        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Menu.TitleContent titleContent;
        [SerializeField]
        private Transform contentParent;

        private List<Menu.TitleContent> contentList = new List<Menu.TitleContent>();
        /// <summary>
        /// Replaced by the user's current title in Initialize.
        /// </summary>
        private int selectTitleID = 1;

        private void Awake()
        {
            // The template stays hidden so it never shows as an entry itself.
            titleContent.gameObject.SetActive(false);
        }

        public void Initialize(PlayerTitleList.ResponseBody.BasicData data)
        {
            selectTitleID = User.UserMaster.UserData.TitleID;

            // The template is enabled only while cloning, so the clones start active; it is then
            // hidden again.
            titleContent.gameObject.SetActive(true);
            for (int i = 0; i < data.TitleList.Length; ++i)
            {
                this.CreateTitleContent(data.TitleList[i].TitleId);
            }
            titleContent.gameObject.SetActive(false);

            // If the current title is not in the list, no entry starts selected, though
            // selectTitleID still holds that title.
            Menu.TitleContent title = contentList.FirstOrDefault(c => c.TitleID == this.selectTitleID);
            if(title != null)
            {
                title.ChangeSelect(true);
            }
        }

        /// <summary>
        /// True when every entry reports loaded; an empty list counts as loaded.
        /// </summary>
        public bool IsLoaded()
        {
            for (int i = 0; i < contentList.Count; ++i)
            {
                if(!contentList[i].IsLoaded)
                {
                    return false;
                }
            }
            
            return true;
        }

        private void CreateTitleContent(int id)
        {
            Menu.TitleContent content = Instantiate<Menu.TitleContent>(this.titleContent, this.contentParent);

            content.Set(id, false);

            // The click handler captures this clone, so each entry selects itself.
            content.TitleButtonOnClick().Subscribe(_ => SelectContent(content)).AddTo(this);

            contentList.Add(content);
        }

        private void SelectContent(Menu.TitleContent content)
        {
            // The previous entry is found by ID. Clicking the entry that is already selected
            // unselects it and then selects it again, so it stays selected.
            Menu.TitleContent beforeContent = contentList.FirstOrDefault(c => c.TitleID == selectTitleID);
            if (beforeContent != null)
            {
                beforeContent.ChangeSelect(false);
            }

            selectTitleID = content.TitleID;

            content.ChangeSelect(true);
        }

        /// <summary>
        /// Destroys the cloned entries together with the popup.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < contentList.Count; ++i)
            {
                Destroy(contentList[i].gameObject);
                contentList[i] = null;
            }
            contentList.Clear();
            contentList = null; ;
        }

        protected override void OnCustomInitialize()
        {
            this.closeButton.OnClickAsObservable()
                .Subscribe(OnCloseButtonClick)
                .AddTo(this);
            this.decideButton.OnClickAsObservable()
                .Subscribe(OnDecideButtonClick)
                .AddTo(this);
        }

        private void OnCloseButtonClick(Unit a)
        {
            // Completes the result without a value, so the opener receives no selection.
            this.popAnim.Close().Subscribe(__ => { if (this.result != null) { this.result.OnCompleted(); } }).AddTo(this);
        }

        private void OnDecideButtonClick(Unit a)
        {
            // Emits the selected ID, then completes; UserBaseInfo sends a change request only if
            // the ID differs from the current title.
            this.popAnim.Close().Subscribe(__ => { if (this.result != null) { this.result.OnNext(this.selectTitleID); this.result.OnCompleted(); } }).AddTo(this);
        }
    }
}
