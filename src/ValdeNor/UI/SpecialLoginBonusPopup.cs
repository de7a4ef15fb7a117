/*
 * Builds and runs a horizontal strip of special login-bonus days. Initialize stores the data and
 * wires the screen button, then creates one cell per BonusList entry. When every cell's icon has
 * reported loading, it positions the scroll and then loads the background sprite. The first tap
 * scrolls to the status-2 day and reveals its stamp. When the stamp animation finishes, a sound
 * plays and the reward dialogs open: the received reward, then tomorrow's reward if it is named.
 * The popup then closes, pushing 1 into bgp. A tap while the stamp is already shown opens the
 * dialogs directly.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using VELBEVEX.AssetBundle;
using VELBEVEX.Network;
using static VELBEVEX.Network.HomeIndex.ResponseBody.BasicData;
using ValdeNor.LocalizeText;
using Game.Require;
using CRI.Adx2;

namespace ValdeNor.UI
{
    public class SpecialLoginBonusPopup : PopupBase
    {
        [SerializeField] private GameObject swipeImageObj;
        [SerializeField] private Button screenButton;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Transform cellParent;
        [SerializeField] private SpecialLoginCell specialLoginBonusCellPrefab;
        [SerializeField] private Text durationText;
        [SerializeField] private GameObject getStampPrefab;
        [SerializeField] private ScrollRect scrollRect;

        private SpecialLoginBonusData data;
        private const int oneWeek = 7;
        private GameObject stampObj;
        private IDisposable animDisposable;
        private const string animName = "LoginBonusGetStamp";
        private bool isGetStamped = false;

        private void SetScrollPosition()
        {
            int endNum = 0;
            // With seven or fewer entries the strip is not scrolled, and the swipe hint is hidden
            // in SetSpecialLoginCells.
            if (data.BonusList.Length <= oneWeek)
            {
                return;
            }

            // endNum is the first index from which the last seven entries begin. With 10 entries
            // it is 3.
            endNum = data.BonusList.Length - oneWeek;

            int getNum = 0;

            // getNum becomes the index of the first status-2 entry. If none is found it stays 0,
            // which leaves the strip at its start.
            for (int i = 0; i < data.BonusList.Length; i++)
            {
                if (data.BonusList[i].GetStatus == 2)
                {
                    getNum = i;
                    break;
                }
            }

            // When today falls among the last seven entries, the strip jumps to the far right.
            // With 10 entries and getNum 3, the test 4 > 3 picks the end.
            if (getNum + 1 > endNum)
            {
                scrollRect.horizontalNormalizedPosition = 0.999f;
            }
            else
            {
                // The cell width comes from the prefab's RectTransform sizeDelta. The padding and
                // spacing come from the layout group on the content.
                RectTransform cellRect = specialLoginBonusCellPrefab.GetComponent<RectTransform>();
                RectTransform parentRect = cellParent.GetComponent<RectTransform>();
                HorizontalLayoutGroup layoutGroup = cellParent.GetComponent<HorizontalLayoutGroup>();

                float scrollAmount = 0f;

                if (getNum == 0)
                {
                    scrollAmount = 0f;
                }
                else if (getNum == 1)
                {
                    scrollAmount = layoutGroup.padding.left + cellRect.sizeDelta.x;
                }
                else
                {
                    // With padding 10, spacing 5, width 100 and getNum 2, the offset is 10 + 105 ×
                    // 2 = 220. This brings the third cell to the left edge. The getNum 1 branch
                    // adds padding and one width with no spacing.
                    scrollAmount = layoutGroup.padding.left + (layoutGroup.spacing + cellRect.sizeDelta.x) * getNum;
                }

                // Moving the content's anchoredPosition to the left by the offset scrolls it
                // directly, without going through the ScrollRect's normalized position.
                parentRect.anchoredPosition = new Vector2(-scrollAmount, parentRect.anchoredPosition.y);
            }
        }

        private void ShowRewardDialog()
        {
            // Disposing the animation-end subscription stops it from opening the dialogs a second
            // time after a tap has already done so.
            if (animDisposable != null)
            {
                animDisposable.Dispose();
                animDisposable = null;
            }

            Image image = screenButton.gameObject.GetComponent<Image>();
            // Turning off the button and its raycast target blocks further taps while the dialogs
            // run.
            screenButton.interactable = false;
            image.raycastTarget = false;

            StartCoroutine(DisplayDialog());
        }

        private IObservable<Unit> SetSpecialLoginCells()
        {
            Subject<Unit> subject = new Subject<Unit>();

            int endCount = 0;

            for (int i = 0; i < data.BonusList.Length; i++)
            {
                SpecialLoginCell cell = Instantiate(specialLoginBonusCellPrefab);

                cell.transform.SetParent(cellParent, false);
                cell.gameObject.SetActive(true);
                // Day numbers start at 1 and follow the entry order, so the strip assumes
                // BonusList is sorted by day.
                cell.Initialize(i + 1, data.BonusList[i].Reward.ItemId, data.BonusList[i].Reward.AddCount, data.BonusList[i].GetStatus, (ValdeNor.Item.ItemType)data.BonusList[i].Reward.ItemType, () =>
                {
                    endCount++;
                    // Every entry gets an icon, so the target is the full length. Scroll
                    // positioning runs only after all cells exist and report loaded. With an empty
                    // BonusList the observable never emits.
                    if (endCount == data.BonusList.Length)
                    {
                        subject.OnNext(Unit.Default);
                        subject.OnCompleted();
                        SetScrollPosition();
                    }
                });

                // The status-2 cell gets a hidden stamp. If more than one entry had status 2,
                // stampObj keeps the last one.
                if (data.BonusList[i].GetStatus == 2)
                {
                    GameObject stampObject = Instantiate(getStampPrefab);
                    stampObject.SetActive(false);
                    stampObject.transform.SetParent(cell.transform, false);
                    stampObj = stampObject;
                }
            }

            // The swipe hint appears only when the strip holds more than a week of days.
            swipeImageObj.SetActive(data.BonusList.Length > oneWeek);

            return subject.AsObservable();
        }

        private IEnumerator DisplayDialog()
        {
            PopupAnimatorCustom customDialog = DontDestroy<PopupManager>.Instance.CreateCustomDialog(DontDestroy<PopupManager>.Instance.RewardPopup);
            RewardPopup rewardPopup = (RewardPopup)customDialog.Popup;

            // The coroutine waits here until the received-reward popup finishes before destroying
            // it. The true flag in the second dialog marks tomorrow's reward.
            yield return rewardPopup.Initialize(data.ReceivedReward.ItemId, data.ReceivedReward.AddCount, false, data.ReceivedReward.ItemName, (ValdeNor.Item.ItemType)data.ReceivedReward.ItemType).Open().ToYieldInstruction().AddTo(this);

            Destroy(customDialog.gameObject);

            // Without a named tomorrow reward, the popup closes straight after the first dialog.
            if (data.TomorrowReward != null && !string.IsNullOrEmpty(data.TomorrowReward.ItemName))
            {
                PopupAnimatorCustom customDialogSecond = DontDestroy<PopupManager>.Instance.CreateCustomDialog(DontDestroy<PopupManager>.Instance.RewardPopup);
                RewardPopup rewardPopupSecond = (RewardPopup)customDialogSecond.Popup;

                yield return rewardPopupSecond.Initialize(data.TomorrowReward.ItemId, data.TomorrowReward.AddCount, true, data.TomorrowReward.ItemName, (ValdeNor.Item.ItemType)data.TomorrowReward.ItemType).Open().ToYieldInstruction().AddTo(this);

                Destroy(customDialogSecond.gameObject);
            }
            ClosePopup();
        }

        private void ClosePopup()
        {
            // The result reaches listeners only after the close animation: bgp receives 1 and is
            // then completed.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                })
                .AddTo(this);
        }

        private IObservable<Unit> SetBackgroundImage(string path)
        {
            Subject<Unit> subject = new Subject<Unit>();

            // The error handler calls the loader's ignore callback instead of retrying.
            AssetLoader.LoadAsObservable<Sprite>(path, true, (ex, retry, critical, ignore) =>
            {
                ignore();
            }).Subscribe(sprite =>
            {
                // A default (null) result clears the sprite. Either way the colour is set to white
                // and the subject emits once, so Initialize's chain continues.
                if (sprite != default)
                {
                    backgroundImage.sprite = sprite;
                }
                else
                {
                    backgroundImage.sprite = null;
                }
                backgroundImage.color = Color.white;
                subject.OnNext(Unit.Default);
                subject.OnCompleted();

            }).AddTo(this);

            return subject.AsObservable();
        }

        public IObservable<Unit> Initialize(SpecialLoginBonusData data)
        {
            this.data = data;
            screenButton.OnClickAsObservable().Subscribe(OpenStampAnimation).AddTo(this);

            return SetSpecialLoginCells()
                .ContinueWith(_ =>
                {
                    // The background path is built from BackgroundImageId, and this load starts
                    // only after all the cells have loaded.
                    return SetBackgroundImage(AssetPath.specialLoginBonusImagePath(data.BackgroundImageId));
                });
        }

        private void OpenStampAnimation(Unit _)
        {
            if (!isGetStamped)
            {
                // The strip is scrolled so the stamped day is in view. The stamp is then placed at
                // (0, -10) inside that cell before it is shown.
                SetScrollPosition();
                Animator anim = stampObj.GetComponentInChildren<Animator>();
                RectTransform targetRect = stampObj.GetComponent<RectTransform>();
                targetRect.anchoredPosition = new Vector2(0, -10);
                stampObj.SetActive(true);
                isGetStamped = true;

                // This polls the animator state each frame and fires once, when the stamp state
                // reaches normalizedTime 1, to play the stamp sound.
                anim.ObserveEveryValueChanged(x => x.GetCurrentAnimatorStateInfo(0))
                    .Where(i => i.IsName(animName) && 1.0f <= i.normalizedTime)
                    .First()
                    .Subscribe(__ =>
                    {
                        SoundManager.PlaySe("SE_SYS_HANKO");
                    })
                    .AddTo(this);

                // The same end condition is kept in animDisposable, so an early second tap can
                // cancel it and open the dialogs itself.
                animDisposable = anim.ObserveEveryValueChanged(x => x.GetCurrentAnimatorStateInfo(0))
                    .Where(i => i.IsName(animName) && 1.0f <= i.normalizedTime)
                    .First()
                    .Subscribe(__ =>
                    {
                        ShowRewardDialog();
                    })
                    .AddTo(this);
            }
            else
            {
                // A tap while the stamp animation is still running opens the dialogs without
                // waiting for it to end.
                ShowRewardDialog();
            }
        }
    }
}
