/*
 * Drives the download screen: a canvas with a progress bar and percentage, file counters, a
 * downloading label, a next button, a news popup, the profile carousel and a movie. Awake starts
 * the canvas hidden, and callers show it, then switch parts on and off and push progress. Show
 * resets every part only when the canvas was hidden. The news, profile and movie parts hand off to
 * NewsPopup, DownloadProfileUI and DownloadMovie.
 */
using ValdeNor.UI;
using ValdeNor.LocalizeText;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using VELBEVEX.Network;

namespace ValdeNor.Download
{
    public class DownloadUI : MonoBehaviour
    {
        [SerializeField] private Canvas canvas = null;

        [SerializeField] private GameObject progressObj = null;
        [SerializeField] private Image barImage = null;
        [SerializeField] private Text progressText = null;

        [SerializeField] private GameObject downlodingText = null;
        [SerializeField] private Button nextButton = null;

        [SerializeField] private NewsPopup newsPopupPrefab = null;
        [SerializeField] private Transform newsParent = null;

        [SerializeField] private DownloadProfileUI profileUI = null;
        [SerializeField] private DownloadMovie downloadMovie;

        [SerializeField] private Text maxNumText = null;
        [SerializeField] private Text numText = null;

        private NewsPopup newsPopup;
        /// <summary>
        /// Three decimals; for example, 12.5 shows as 12.500%.
        /// </summary>
        private readonly string progressFormat = "{0:f3}%";

        private void Awake()
        {
            Hide();
        }

        /// <summary>
        /// Returns every part to its empty, hidden state; only Show calls it.
        /// </summary>
        private void Init()
        {
            barImage.fillAmount = 0;
            progressText.text = string.Format(progressFormat, 0);            
            numText.text = "0";
            maxNumText.text = "0";

            HideNextButton();
            HideProgress();
            HideDownlodingText();

            profileUI.gameObject.SetActive(false);
            downloadMovie.gameObject.SetActive(false);
        }

        public void ClearNextButtnOnClickEvent()
        {
            this.nextButton.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Fills the bar with the ratio and writes it as a percentage; for example, 25 of 200 gives
        /// 0.125 and 12.500%.
        /// </summary>
        public void UpdateProgress(long currentCount, long maxCount)
        {
            float fillNum = (float)currentCount / (float)maxCount;
            
            barImage.fillAmount = fillNum;
            progressText.text = string.Format(progressFormat, fillNum * 100);
        }

        public void UpdateCount(int current, int maxCount)
        {
            this.numText.text = current.ToString();
            this.maxNumText.text = maxCount.ToString();
        }

        public void Hide()
        {
            if (canvas.gameObject.activeSelf)
                canvas.gameObject.SetActive(false);
        }

        public void HideProgress()
        {
            this.progressObj.SetActive(false);
        }

        public void HideDownlodingText()
        {
            this.downlodingText.SetActive(false);
        }

        public void HideNextButton()
        {
            this.nextButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Resets the parts only when the canvas was hidden, so calling it twice keeps the current
        /// progress.
        /// </summary>
        public void Show()
        {
            if (!canvas.gameObject.activeSelf)
            {
                canvas.gameObject.SetActive(true);

                Init();
            }
        }

        /// <summary>
        /// Also shows the downloading label, which HideProgress leaves on.
        /// </summary>
        public void ShowProgress()
        {
            progressObj.SetActive(true);
            ShowDownlodingText();
        }

        public void ShowDownlodingText()
        {
            this.downlodingText.SetActive(true);
        }

        public void ShowNextButton()
        {
            this.nextButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Clicks of the next button; ClearNextButtnOnClickEvent drops the earlier subscribers.
        /// </summary>
        public System.IObservable<Unit> NextButtonOnClick()
        {
            return this.nextButton.OnClickAsObservable();
        }

        /// <summary>
        /// Requests the news list and, for each response, adds a popup under newsParent with its
        /// close button hidden; CloseNewsPopup removes the most recent one.
        /// </summary>
        public System.IObservable<HomeNewsList> ShowNews()
        {
            HomeNewsList HomeNewsList = new HomeNewsList();
            return HomeNewsList.OnRequestAsObservable().Do(nwData =>
            {
                this.newsPopup = Instantiate(this.newsPopupPrefab, this.newsParent);
                this.newsPopup.Initialize(nwData.ResponseData.NewsList, false).HideCloseButton();
            });
        }

        public void CloseNewsPopup()
        {
            if (this.newsPopup != null)
            {
                Destroy(this.newsPopup.gameObject);
                this.newsPopup = null;
            }
        }

        /// <summary>
        /// Each call reshuffles and reloads the profile images.
        /// </summary>
        public void ShowProfile()
        {
            this.profileUI.gameObject.SetActive(true);
            profileUI.InitProfile();
        }

        /// <summary>
        /// Loads in the exact-path download mode and starts playing as soon as the movie is
        /// prepared.
        /// </summary>
        public void ShowMovie(string moviePath, System.Action loadEnd, System.Action onError)
        {
            this.downloadMovie.gameObject.SetActive(true);
            this.downloadMovie.LoadMovie(moviePath, loadEnd, onError, true, true);            
        }

        public void StopMovie()
        {
            this.downloadMovie.StopMovie();
        }
    }
}
