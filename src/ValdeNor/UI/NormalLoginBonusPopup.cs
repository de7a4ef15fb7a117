/*
 * Builds and runs a monthly login-bonus calendar popup. Initialize stores the data and wires the
 * screen button. It then builds the 42-cell grid, and once every cell's item icon has reported
 * loading, it loads the character image. The first tap reveals the stamp on the status-2 day and
 * waits for its animation to finish, which plays a sound and opens the reward dialogs. A tap while
 * the stamp is already shown goes straight to the dialogs. The dialogs show the received reward,
 * then tomorrow's reward if it has a name. The popup then closes, pushing 1 into bgp. The fields
 * data, dayCount, stampObj, isGetStamped and animDisposable carry state between these steps.
 */
using System;
using System.Collections;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using static VELBEVEX.Network.HomeIndex.ResponseBody.BasicData;
using Game.Require;
using VELBEVEX.Network;
using CRI.Adx2;

namespace ValdeNor.UI
{
    public class NormalLoginBonusPopup : PopupBase
    {
        [SerializeField] private GameObject normalLoginCell;
        [SerializeField] private System.Collections.Generic.List<Transform> contentList;
        [SerializeField] private Button screenButton;
        [SerializeField] private Transform charaBase;
        [SerializeField] private NormalLoginBonusChara loginBonusChara;
        [SerializeField] private GameObject getStampPrefab;

        /// <summary>
        /// Six weeks are enough for any month. For example, a 31-day month that starts on Saturday
        /// fills slots 6 through 36, which runs into the sixth row.
        /// </summary>
        private const int totalCalenderNums = 42; //6*7
        private const string animName = "LoginBonusGetStamp";
        private NormalLoginBonusData data;
        /// <summary>
        /// This is both the index into BonusList and the day of the month minus one. It advances
        /// only for cells inside the month, and it is never reset, so CreateCells must run only
        /// once per popup.
        /// </summary>
        private int dayCount;
        private GameObject stampObj;
        private bool isGetStamped = false;
        private IDisposable animDisposable;

        private void ShowRewardDialog()
        {
            // Disposing the animation-end subscription stops it from calling ShowRewardDialog a
            // second time after a tap has already called it.
            if (animDisposable != null)
            {
                animDisposable.Dispose();
                animDisposable = null;
            }

            Image image = screenButton.gameObject.GetComponent<Image>();
            // Turning off the button and its raycast target blocks further taps, so the dialog
            // sequence cannot start twice.
            screenButton.interactable = false;
            image.raycastTarget = false;

            StartCoroutine(DisplayDialog());
        }

        private IEnumerator DisplayDialog()
        {
            PopupAnimatorCustom customDialog = DontDestroy<PopupManager>.Instance.CreateCustomDialog(DontDestroy<PopupManager>.Instance.RewardPopup);
            RewardPopup rewardPopup = (RewardPopup)customDialog.Popup;

            // Yielding on the Open observable keeps the coroutine here until the reward popup
            // finishes. Only then is its object destroyed and the next step run. The false flag
            // marks the received reward, and the true flag at the second dialog marks tomorrow's
            // reward.
            yield return rewardPopup.Initialize(data.ReceivedReward.ItemId, data.ReceivedReward.AddCount, false, data.ReceivedReward.ItemName, (ValdeNor.Item.ItemType)data.ReceivedReward.ItemType).Open().ToYieldInstruction().AddTo(this);

            Destroy(customDialog.gameObject);

            // Tomorrow's dialog appears only when that reward exists and has a non-empty name.
            // Otherwise the popup closes right after the first dialog.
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
            // The result is signalled only after the close animation ends: bgp receives 1 and is
            // then completed.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    bgp.OnNext(1);
                    bgp.OnCompleted();
                })
                .AddTo(this);
        }

        /// <summary>
        /// Emits once, after the item icons of every day that has a BonusList entry have reported
        /// loading. Empty days never call back, so they are not counted.
        /// </summary>
        private IObservable<Unit> CreateCells()
        {
            normalLoginCell.SetActive(false);
            // The scene held the calendar's six week rows: they are made beside the cell template.
            while (contentList.Count < totalCalenderNums / 7)
            {
                contentList.Add(new GameObject("content" + contentList.Count).transform);
                contentList[contentList.Count - 1].SetParent(normalLoginCell.transform.parent, false);
            }
            int endCount = 0;

            // YearMonth[0] is the year and YearMonth[1] is the month. The grid is laid out from
            // the first day of that month.
            DateTime date = new DateTime(data.YearMonth[0], data.YearMonth[1], 1);

            Subject<Unit> subject = new Subject<Unit>();

            for (int i = 0; i < totalCalenderNums; i++)
            {
                GameObject cell = Instantiate(normalLoginCell);

                cell.transform.SetParent(contentList[i / 7], false);
                cell.SetActive(true);

                NormalLoginCell cellObj = cell.GetComponent<NormalLoginCell>();

                // DayOfWeek counts Sunday as 0, so weeks start on Sunday. A month that begins on a
                // Wednesday (3) hides slots 0 to 2.
                if (i < (int)date.DayOfWeek)
                {
                    cellObj.HideCell();
                }
                else if (dayCount + 1 > DateTime.DaysInMonth(date.Year, date.Month))
                {
                    cellObj.HideCell();
                }
                else
                {
                    // Days of the month past the end of BonusList show the empty image. They get
                    // no icon and no load callback.
                    if (dayCount > data.BonusList.Length - 1)
                    {
                        cellObj.SetEmptyImage(true);
                    }
                    else
                    {
                        cellObj.Initialize(dayCount + 1, data.BonusList[dayCount].Reward.AddCount, data.BonusList[dayCount].GetStatus, data.BonusList[dayCount].Reward.ItemId, (ValdeNor.Item.ItemType)data.BonusList[dayCount].Reward.ItemType, () =>
                        {
                            endCount++;
                            // The target equals the number of cells that were given an icon. A
                            // 31-day month with 28 entries emits after 28 callbacks. Entries
                            // beyond the month's length are never used. With an empty BonusList no
                            // callback runs, so the observable never emits.
                            if (endCount == Math.Min(DateTime.DaysInMonth(date.Year, date.Month), data.BonusList.Length))
                            {
                                subject.OnNext(Unit.Default);
                                subject.OnCompleted();
                            }
                        });

                        // Status 2 is the day that NormalLoginCell marks with todayLandmark. Its
                        // stamp is created hidden until the tap. If more than one entry had status
                        // 2, stampObj would keep the last one.
                        if (data.BonusList[dayCount].GetStatus == 2)
                        {
                            GameObject stampObject = Instantiate(getStampPrefab);
                            stampObject.SetActive(false);
                            stampObject.transform.SetParent(cellObj.transform, false);
                            stampObj = stampObject;
                        }
                    }
                    dayCount++;
                }
            }

            return subject.AsObservable();
        }

        private IObservable<Unit> CreateCharaImage()
        {
            // Init's observable is the last step of the Initialize chain, so the popup counts as
            // ready only after the character has finished loading too.
            NormalLoginBonusChara chara = Instantiate(loginBonusChara);
            chara.transform.SetParent(charaBase, false);
            return chara.Init(data.CharacterId);
        }

        /// <summary>
        /// The returned observable emits after every cell icon and then the character image have
        /// loaded. The button is subscribed before the cells exist.
        /// </summary>
        public IObservable<Unit> Initialize(NormalLoginBonusData data)
        {
            this.data = data;
            screenButton.OnClickAsObservable().Subscribe(OpenStampAnimation).AddTo(this);

            // ContinueWith starts the character load only after CreateCells emits, so the calendar
            // icons and the character never load at the same time.
            return CreateCells()
                .ContinueWith(_ =>
                {
                    return CreateCharaImage();
                });
        }

        private void OpenStampAnimation(Unit _)
        {
            if (!isGetStamped)
            {
                Animator anim = stampObj.GetComponentInChildren<Animator>();
                stampObj.SetActive(true);
                isGetStamped = true;
                // ObserveEveryValueChanged polls the base layer's state each frame. Where passes
                // only the stamp state once normalizedTime reaches 1, meaning one full play, and
                // First fires once. This subscription plays the stamp sound.
                anim.ObserveEveryValueChanged(x => x.GetCurrentAnimatorStateInfo(0))
                    .Where(i => i.IsName(animName) && 1.0f <= i.normalizedTime)
                    .First()
                    .Subscribe(__ =>
                    {
                        SoundManager.PlaySe("SE_SYS_HANKO");
                    })
                    .AddTo(this);

                // The same end condition is kept separately in animDisposable, so ShowRewardDialog
                // can cancel it if an earlier tap has already opened the dialogs.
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
                // A tap while the stamp animation is still running skips the wait and opens the
                // dialogs at once.
                ShowRewardDialog();
            }
        }
    }
}
