/*
 * A side menu item that, on selection, runs one of several popup flows chosen by the serialized
 * sideMenuEvent. Each flow creates popupPrefab through PopupManager, casts it to the popup type
 * that flow expects, opens it, and destroys it when its stream completes. The rename and title
 * flows send a network request and then refresh the linked Menu, so popupPrefab must match the
 * chosen event.
 */
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using VELBEVEX.AssetBundle;
using VELBEVEX.Network;
using ValdeNor.LocalizeText;
using ValdeNor.Scene;
using ValdeNor.UI;
using ValdeNor.User;

namespace ValdeNor.Menu
{
    public class PopupSideMenuCustom : SideMenuItem
    {
        [SerializeField]
        private Menu menu;

        [SerializeField]
        private PopupBase popupPrefab;

        [SerializeField]
        private PopupSideMenuEvent sideMenuEvent;

        protected override void Start()
        {
            base.Start();

            // The event is read each time the item is used, not in Start, and a value matching
            // none of the branches does nothing.
            content = () =>
            {
                if (sideMenuEvent == PopupSideMenuEvent.Rename)
                {
                    Rename();
                }
                else if (sideMenuEvent == PopupSideMenuEvent.ChangeTitle)
                {
                    ChangePlayerTitle();
                }
                else if (sideMenuEvent == PopupSideMenuEvent.Policy)
                {
                    ShowPolicyPopup();
                }
                else if (sideMenuEvent == PopupSideMenuEvent.Inquiry)
                {
                    ShowInquiryPopup();
                }
            };
        }

        /// <summary>
        /// 名前変更
        /// </summary>
        private void Rename()
        {
            var popupAnimatorCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(popupPrefab);
            // The as cast yields null when the prefab's popup is a different type, so the prefab
            // must carry a ResistUserNamePopup.
            var popup = popupAnimatorCustom.Popup as ResistUserNamePopup;
            // Each name emitted by the popup sends its own PlayerRename request.
            popup.Initialize(true).Open(false)
                .Subscribe(name => {
                    // 送信
                    var data = new PlayerRename(name);
                    data.OnRequestAsObservable()
                        .Subscribe(nwData =>
                        {
                            // 完了時
                            UserMaster.UserData.SetUserData(name);
                            // Local user data and the menu label change only after the server
                            // accepts the request.
                            menu.UpdateUserName();
                        }, (ex) =>
                        {
                            // Only a NetworkException with this exact level and code gets a
                            // dialog; other errors end here without feedback.
                            if (ex is NetworkException)
                            {
                                var exception = ex as NetworkException;
                                if (exception.ErrorLevel == ErrorLevel.Others
                                    && exception.ErrorCode == 1101)
                                {
                                    // 同じ名前を登録しようとした時
                                    var dialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
                                    // Closing the dialog calls Rename again, which creates a new
                                    // popup from scratch, so the user can retry as many times as
                                    // needed.
                                    dialog.Open(string.Empty, exception.Message, LocalizeTextManager.GetText(TextType.Common.Close)).Subscribe(_ =>
                                    {
                                        // リネーム処理をやり直す
                                        Rename();

                                    }).AddTo(gameObject);
                                }
                            }
                        }).AddTo(gameObject);

                }, () =>
                {
                    // Subscriptions in this method are tied either to this component or to its
                    // GameObject, so they are disposed when that is destroyed.
                    Destroy(popupAnimatorCustom.gameObject);
                }).AddTo(this);
        }

        /// <summary>
        /// プレイヤータイトル変更
        /// </summary>
        private void ChangePlayerTitle()
        {
            //ボタン連打防止
            isOnClickHide = false;

            // The title list is fetched before any popup exists, so the popup is created only if
            // the request succeeds.
            var playerTitleList = new PlayerTitleList();

            playerTitleList.OnRequestAsObservable()
             .Subscribe(nwData =>
             {
                 // ポップアップ生成
                 var popupAnimatorCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(popupPrefab);
                 var popup = popupAnimatorCustom.Popup as TitleListPopup;
                 popup.Initialize(nwData.ResponseData);

                 // The check runs every frame until popup.IsLoaded() returns true, then Take(1)
                 // fires once to hide the menu and open the popup.
                 this.UpdateAsObservable()
                     .SkipWhile(_ => !popup.IsLoaded())
                     .Take(1)
                     .Subscribe(_ =>
                     {
                         // 非表示処理
                         HideMenu();

                         popup.Open(false)
                         .Subscribe(titleID =>
                         {
                             // Choosing the title already held sends no request.
                             if (titleID != UserMaster.UserData.TitleID)
                             {
                                 var data = new PlayerTitleChange(titleID);
                                 // 送信
                                 data.OnRequestAsObservable()
                                     .Subscribe(_nwData =>
                                     {
                                         // 完了時
                                         UserMaster.UserData.SetPlayerTitle(titleID);
                                         // Local data and the menu image are updated only after
                                         // the change request succeeds.
                                         menu.UpdateTitleImage();
                                     }).AddTo(this);

                             }

                         }, () =>
                         {
                             // This completion handler is what removes the popup object.
                             Destroy(popupAnimatorCustom.gameObject);
                         }).AddTo(this);
                     }).AddTo(this);

             }).AddTo(this);
        }


        /// <summary>
        /// プライバシーポリシー、利用規約
        /// </summary>
        private void ShowPolicyPopup()
        {
            var popupAnimatorCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(popupPrefab);
            // Both this flow and the inquiry flow only show the popup and discard its results.
            var popup = popupAnimatorCustom.Popup as VariousTermsPopup;
            popup.Initialize().Open(false)
                .Subscribe(_ => { }, () =>
                {
                    Destroy(popupAnimatorCustom.gameObject);
                }).AddTo(this);
        }

        /// <summary>
        /// お問い合わせ
        /// </summary>
        private void ShowInquiryPopup()
        {
            var popupAnimatorCustom = Game.Require.DontDestroy<PopupManager>.Instance.CreateCustomDialog(popupPrefab);
            var popup = popupAnimatorCustom.Popup as InquiryPopup;
            popup.Initialize().Open(false)
                .Subscribe(_ => { }, () =>
                {
                    Destroy(popupAnimatorCustom.gameObject);
                }).AddTo(this);
        }

        /// <summary>
        /// お問い合わせ（確認ダイアログ）
        /// </summary>
        private void ConfirmBrowserStartup()
        {
            var dialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
            // Opens a yes/no dialog, with hard-coded title and message, asking to launch an
            // external browser.
            dialog.OpenYesNo(
                "外部サイトへ",
                "外部ブラウザを起動します。\nよろしいですか？",
                LocalizeTextManager.GetText(TextType.Common.Yes),
                LocalizeTextManager.GetText(TextType.Common.No),
                true)
                .Subscribe(x =>
                {
                    // The browser opens only when the dialog emits 1; any other result does
                    // nothing.
                    if (x == 1)
                    {
                        Application.OpenURL("https://www.publisher.example/ja/");
                    }
                }).AddTo(this);
        }
    }
}
