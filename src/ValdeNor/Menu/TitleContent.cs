/*
 * Shows one selectable title: Set stores the ID, updates the selection frame and starts loading
 * the title sprite. The image stays transparent until a sprite arrives. IsLoaded becomes true on
 * either success or failure, and clicks are exposed as a stream for the owner to handle.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VELBEVEX.AssetBundle;
using ValdeNor.Scene;

namespace ValdeNor.Menu
{
    /// <summary>
    /// 選択できるタイトル表示
    /// </summary>
    public class TitleContent : MonoBehaviour
    {
        [SerializeField]
        private Image titleImage = default;

        [SerializeField]
        private Button titleButton = default;

        [SerializeField]
        private GameObject frameObj = default;

        /// <summary>
        /// タイトルID
        /// </summary>
        public int TitleID { get; private set; }

        /// <summary>
        /// 選択状態か
        /// </summary>
        public bool IsSelect { get; private set; }

        /// <summary>
        /// タイトル画像の読み込みが終わったか
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="titleID"></param>
        public void Set(int titleID, bool isSelect)
        {
            TitleID = titleID;

            // This works even without a frame object, since ChangeSelect skips a null frameObj.
            ChangeSelect(isSelect);

            LoadTitleImage();
        }

        /// <summary>
        /// 選択状態を変更する
        /// </summary>
        /// <param name="isSelect"></param>
        public void ChangeSelect(bool isSelect)
        {
            IsSelect = isSelect;

            if (frameObj != null)
            {
                frameObj.SetActive(IsSelect);
            }
        }

        /// <summary>
        /// タイトルボタン押下の通知
        /// </summary>
        public System.IObservable<Unit> TitleButtonOnClick()
        {
            return titleButton.OnClickAsObservable();
        }

        /// <summary>
        /// タイトル画像の表示
        /// </summary>
        private void LoadTitleImage()
        {
            // Loading state is reset and the image hidden, so a reused content never shows the
            // previous title's sprite while loading.
            IsLoaded = false;
            titleImage.color = Color.clear;
            AssetLoader
                .LoadAsObservable<Sprite>(AssetPath.TitleImage(TitleID), true, (ex, retry, critical, ignore) =>
                {
                    // Load errors go to ignore instead of retrying.
                    ignore();
                })
                .Subscribe(data =>
                {
                    if (data != null)
                    {
                        // The second check uses UnityEngine.Object's bool conversion, which is
                        // false for a destroyed sprite, so only a live sprite is shown.
                        if (data)
                        {
                            titleImage.color = Color.white;
                            titleImage.sprite = data;
                        }
                    }

                    // IsLoaded is set here and in the error handler, so code waiting on it is
                    // released even when no sprite is shown.
                    IsLoaded = true;

                }, (ex) =>
                {
                    IsLoaded = true;
                }).AddTo(this);
        }
    }
}
