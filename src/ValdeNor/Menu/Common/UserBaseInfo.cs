/*
 * Shows the player's name and title image in a menu header, plus an optional button that runs an
 * action the caller supplies. LoadTitleImage fetches the sprite for the user's current title.
 * Clicking the title button requests the owned titles and opens a TitleListPopup once all its
 * entries report loaded. If the player picks a different title, it sends a change request, updates
 * the local user data and reloads the image. Each subscription is tied to this component with
 * AddTo, so it ends when the component is destroyed.
 */
using VELBEVEX.AssetBundle;
using VELBEVEX.Network;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Game.Require;

namespace ValdeNor.Menu.Common
{
    public partial class UserBaseInfo : MonoBehaviour
    {
        [SerializeField]
        private Text userName;
        [SerializeField]
        private Image titleImage;
        [SerializeField]
        private Button titleButton;
        [SerializeField]
        private Button firstTransitButton;
        [SerializeField]
        private UI.PopupBase playerTitlePopupPrefab;

        private bool isInit = false;

        private System.Action onClickFirstTransit;

        /// <summary>
        /// Runs Init before the first call, even when that call hides the object, then toggles the
        /// whole GameObject.
        /// </summary>
        public void Active(bool active)
        {
            if (isInit == false)
            {
                Init();
            }


            this.gameObject.SetActive(active);
        }

        public void SetUserName()
        {
            this.userName.text = User.UserMaster.UserData.UserName;
        }
        public void LoadTitleImage()
        {
            // The image stays transparent until a sprite arrives, so a pending or failed load
            // shows nothing rather than the previous title.
            this.titleImage.color = Color.clear;
            // Until the tutorial ends the title ID is forced to 1, whatever title is saved.
            int titleID = (User.User.IsTutorialEnd) ? User.UserMaster.UserData.TitleID : 1;

            // The error callback always chooses ignore, and the empty OnError below drops errors,
            // so a failed load just leaves the image transparent.
            AssetLoader.LoadAsObservable<Sprite>(AssetPath.TitleImage(titleID), true, (ex, retry, critical, ignore) => ignore())
            .Subscribe(
                (data) =>
                {
                    if (data != null)
                    {
                        Sprite sprite = data;
                        if (sprite != null)
                        {
                            this.titleImage.color = Color.white;
                            this.titleImage.sprite = sprite;
                        }
                    }
                },
                (ex) =>
                {

                }
                )
            .AddTo(this);
        }

        /// <summary>
        /// Shows or hides the button and replaces the stored action; the action is kept even while
        /// the button is hidden.
        /// </summary>
        public void SetFirstTransit(bool isActive, System.Action onClick)
        {
            this.firstTransitButton.gameObject.SetActive(isActive);

            this.onClickFirstTransit = onClick;
        }
        
        private void OnDestroy()
        {
            this.titleImage.sprite = null;

            this.onClickFirstTransit = null;
        }

        #region EventHandler

        /// <summary>
        /// The Unit argument is ignored; with no action set, a click does nothing.
        /// </summary>
        private void OnFirstTransitClick(Unit _)
        {
            if (this.onClickFirstTransit != null)
            {
                this.onClickFirstTransit();
            }
        }

        private void OnTitleButtonClick(Unit _)
        {
            var titleListData = new PlayerTitleList();
            titleListData.OnRequestAsObservable().Subscribe(nwData =>
            {
                // The popup is built from the serialized prefab and cast to TitleListPopup, whose
                // Initialize creates one entry per title in the response.
                var popupAnim = DontDestroy<PopupManager>.Instance.CreateCustomDialog(playerTitlePopupPrefab);
                var popup = popupAnim.Popup as UI.TitleListPopup;
                popup.Initialize(nwData.ResponseData);
                // Polls every frame and opens the popup on the first frame in which all entries
                // report loaded.
                this.UpdateAsObservable()
                    .SkipWhile(__ => popup.IsLoaded() == false)
                    .Take(1)
                    .Subscribe(__ => {
                        popup.Open().Subscribe(titleID => {
                            // Open emits an ID only when the decide button is used, and closing
                            // completes with no value. Picking the title already in use sends no
                            // request.
                            if(titleID != User.UserMaster.UserData.TitleID)
                            {
                                var changeData = new PlayerTitleChange(titleID);
                                changeData.OnRequestAsObservable().Subscribe(_nwData => {
                                    // Local data and the image change only after the change
                                    // request succeeds.
                                    User.UserMaster.UserData.SetPlayerTitle(titleID);
                                    this.LoadTitleImage();
                                }).AddTo(this);
                            }
                        },
                        () =>
                        {
                            // Runs when the popup's result completes, which happens on both the
                            // decide and the close path.
                            Destroy(popupAnim.gameObject);
                        }).AddTo(this);
                    }).AddTo(this);
            })
            .AddTo(this);
        }

        #endregion
    }
}
