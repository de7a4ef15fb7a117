/*
 * Shows a carousel of 15 character profile images during the download, in a random order that
 * InitProfile draws anew on each call. InitProfile destroys the old copies, shuffles the IDs 1 to
 * 15, creates one LoadingImage copy per ID from a hidden template and fades the first one in. The
 * arrow buttons and flicks go through ChangeLoadingImage, which fades the current image out and
 * the next one in, wrapping at both ends.
 */
using System.Collections.Generic;
using ValdeNor.LocalizeText;
using ValdeNor.UI;
using UnityEngine;
using UnityEngine.UI;
using Game.FlickTrigger;

namespace ValdeNor.Download
{
    public class DownloadProfileUI : MonoBehaviour
    {
        [SerializeField] private FlickTrigger flickTrigger;
        [SerializeField] private Button leftButton;
        [SerializeField] private Button rightButton;
        [SerializeField] private Transform contentParent;
        [SerializeField] private LoadingImage loadingImage;
        /// <summary>
        /// Number of profiles; the IDs run from 1 to this value.
        /// </summary>
        private const int contentNum = 15;
        /// <summary>
        /// A random permutation of the IDs 1 to 15; an entry minus one selects an element of
        /// loadingImageList.
        /// </summary>
        private int[] profileIndexArray;
        private int currentIndex = 0;

        private List<LoadingImage> loadingImageList = new List<LoadingImage>();

        /// <summary>
        /// Slide distance in anchored-position units; it and the tween length in seconds below are
        /// passed to every fade.
        /// </summary>
        [SerializeField] private float fadeLength = 400;
        [SerializeField] private float duration = 0.3f;

        private void Awake()
        {
            this.loadingImage.gameObject.SetActive(false);
            this.leftButton.onClick.AddListener(() => ChangeLoadingImage(-1));
            this.rightButton.onClick.AddListener(() => ChangeLoadingImage(1));
            // FlickTrigger gives 1 for a flick to the left, which is a left swipe (negative move) here
            this.flickTrigger.FlickAction = move => ChangeLoadingImage(-move);
        }

        public void InitProfile()
        {
            if (loadingImageList.Count > 0)
            {
                for (int i = 0; i < loadingImageList.Count; i++)
                {
                    Destroy(loadingImageList[i].gameObject);
                    loadingImageList[i] = null;
                }
            }
            loadingImageList.Clear();
            profileIndexArray = new int[contentNum];
            List<int> tmpNumList = new List<int>();
            for (int i = 0; i < contentNum; i++)
            {
                tmpNumList.Add(i + 1);
            }
            for (int i = 0; i < contentNum; i++)
            {
                // Random.Range excludes its upper bound, so each pick is one of the IDs still
                // left, and removing it uses every ID exactly once.
                profileIndexArray[i] = 
                    tmpNumList[UnityEngine.Random.Range(0, tmpNumList.Count)];
                tmpNumList.Remove(profileIndexArray[i]);
            }
            for (int i = 0; i < contentNum; i++)
            {
                CreateLoadingImage(i);
            }
            //現在の表示の初期化
            currentIndex = 0;
            // The image shown for position currentIndex is
            // loadingImageList[profileIndexArray[currentIndex] - 1]; with 7 at position 0, list
            // element 6 fades in first.
            loadingImageList[profileIndexArray[currentIndex] - 1].FadeIn(false, fadeLength, duration);
        }

        private void CreateLoadingImage(int index)
        {
            var createLoadingImage = Instantiate(loadingImage, contentParent);
            // The template is hidden in Awake, so each copy is shown here.
            createLoadingImage.gameObject.SetActive(true);
            createLoadingImage.LoadImage(profileIndexArray[index]);
            createLoadingImage.HideImage();
            loadingImageList.Add(createLoadingImage);
        }

        /// <summary>
        /// ロード済みの画像を切り替える
        /// </summary>
        /// <param name="move">後ろなら正，前なら負</param>
        private void ChangeLoadingImage(int move)
        {

            CRI.Adx2.SoundManager.PlaySe(CommonEnums.CommonSE.SE_SYS_TAP.ToString()
                    , 0f, 0f, 0f, 1f, 0f, null
                    , null);

            //左スワイプの時true，そうならばスライド方向を変更
            var leftSwipe = move > 0 ? false : true;

            //対象のキャラを暫時非表示
            loadingImageList[profileIndexArray[currentIndex] - 1].FadeOut(leftSwipe, fadeLength, duration);

            //ここで0番を引いた理由は，プロフィールにインデックスがないからです．ご了承ください
            currentIndex += move;
            // Wraps around: stepping left from 0 goes to 14, and stepping right from 14 goes to 0.
            if (currentIndex < 0)
            {
                currentIndex = contentNum - 1;
            }
            else if (currentIndex >= contentNum)
            {
                currentIndex = 0;
            }

            loadingImageList[profileIndexArray[currentIndex] - 1].FadeIn(leftSwipe, fadeLength, duration);
        }

        private void OnDestroy()
        {
            // Destroys the copies made by InitProfile; the template is left alone.
            for (int i = 0; i < loadingImageList.Count; i++)
            {
                Destroy(loadingImageList[i].gameObject);
                loadingImageList[i] = null;
            }
            loadingImageList.Clear();
            loadingImageList = null;
        }
    }
}
