/*
 * Drives the mission menu screen with four tabs: daily, weekly, dancer and coach. The first time a
 * tab is shown, its mission list is requested from the server and built into its own
 * MissionContentView, cloned from a template and cached in contentView. Every later lookup finds
 * that view by matching its ViewMissionType to selectMissionType. Init wires the tab toggles and
 * footer bulk buttons, and each server response ends in SetActiveUI, which refreshes the footer,
 * the character selection, the reset text and the countdown for the selected tab. Receive and
 * bulk-receive responses update the cached view in place, and all Rx subscriptions are tied to
 * this component's lifetime with AddTo.
 */
using Game.Require;
using VELBEVEX.Network;
using static VELBEVEX.Network.CommonMission;
using ValdeNor.LocalizeText;
using ValdeNor.Menu;
using ValdeNor.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Mission
{
  public class Mission : MenuChildScene
  {
    /// <summary>
    /// One toggle per tab; InitTabs routes their value-change events to ChangeMissionTab.
    /// </summary>
    [SerializeField]
    private ToggleContent dailyToggle = (ToggleContent) null;
    [SerializeField]
    private ToggleContent weeklyToggle = (ToggleContent) null;
    [SerializeField]
    private ToggleContent dancerToggle = (ToggleContent) null;
    [SerializeField]
    private ToggleContent coachToggle = (ToggleContent) null;
    /// <summary>
    /// Per-tab badges, set all at once by ReceiveTabs from each list response and one at a time by
    /// SetActiveReceiveSign after a receive.
    /// </summary>
    [SerializeField]
    private GameObject dailyNoticeSign = (GameObject) null;
    [SerializeField]
    private GameObject weeklyNoticeSign = (GameObject) null;
    [SerializeField]
    private GameObject dancerNoticeSign = (GameObject) null;
    [SerializeField]
    private GameObject coachNoticeSign = (GameObject) null;
    /// <summary>
    /// Template cloned under viewParent by CreateContentView; Init hides the template itself, so
    /// only the clones are shown.
    /// </summary>
    [SerializeField]
    private MissionContentView missionContentView = (MissionContentView) null;
    [SerializeField]
    private Transform viewParent = (Transform) null;
    [SerializeField]
    private MissionFooterUI missionFooterUI = (MissionFooterUI) null;
    /// <summary>
    /// Container for the remaining-time and reset texts; SetActiveMissionTime shows it only for the
    /// daily and weekly tabs.
    /// </summary>
    [SerializeField]
    private GameObject remaingTimeField = (GameObject) null;
    [SerializeField]
    private Text remainingMissionText = (Text) null;
    [SerializeField]
    private Text remainingTimeText = (Text) null;
    [SerializeField]
    private Text resetText = (Text) null;
    /// <summary>
    /// Created views, looked up by selectMissionType; ShowContentView loads a tab only when its
    /// view is missing, and ClearContentView leaves this field null, so a new list must be assigned
    /// before any further use.
    /// </summary>
    private List<MissionContentView> contentView = new List<MissionContentView>();
    /// <summary>
    /// Tab whose view is shown and whose type is sent with receive requests; most methods act only
    /// on the view matching it.
    /// </summary>
    private MissionType selectMissionType = MissionType.Daily;

    /// <summary>
    /// Resets to the daily tab and hides the template and the time field before subscribing and
    /// loading; base.Init, and with it initEndEvent, runs only inside the daily list callback,
    /// after the daily view has been built.
    /// </summary>
    public override void Init(Action initEndEvent = null)
    {
      this.selectMissionType = MissionType.Daily;
      ((Component) this.missionContentView).gameObject.SetActive(false);
      this.remaingTimeField.SetActive(false);
      this.InitTabs();
      this.OnclickBulkButtons();
      this.LoadMission((Action) (() =>
      {
        this.SetActiveUI();
        base.Init(initEndEvent);
      }));
    }

    private void InitTabs()
    {
      // The toggle's bool is ignored, so any value change, on or off, asks for that toggle's tab,
      // and ChangeMissionTab drops requests for the tab already selected.
      this.dailyToggle.OnValueChangedAsObservable().Subscribe<bool>((Action<bool>) (_ => this.ChangeMissionTab(MissionType.Daily))).AddTo((Component) this);
      this.weeklyToggle.OnValueChangedAsObservable().Subscribe<bool>((Action<bool>) (_ => this.ChangeMissionTab(MissionType.Weekly))).AddTo((Component) this);
      this.dancerToggle.OnValueChangedAsObservable().Subscribe<bool>((Action<bool>) (_ => this.ChangeMissionTab(MissionType.Dancer))).AddTo((Component) this);
      this.coachToggle.OnValueChangedAsObservable().Subscribe<bool>((Action<bool>) (_ => this.ChangeMissionTab(MissionType.Coach))).AddTo((Component) this);
    }

    private void OnclickBulkButtons()
    {
      // Both footer buttons run the same bulk request; BulkReceiveMission reads the character ID
      // from the footer at click time.
      this.missionFooterUI.BulkButtonOnClick().Subscribe<Unit>((Action<Unit>) (_ => this.BulkReceiveMission())).AddTo((Component) this);
      this.missionFooterUI.CharacterBulkButtonOnClick().Subscribe<Unit>((Action<Unit>) (_ => this.BulkReceiveMission())).AddTo((Component) this);
    }

    /// <summary>
    /// Handler passed to each view's SetView for a single mission's receive button; it sends the
    /// mission ID together with the selected tab's type as an int.
    /// </summary>
    private void ReceiveMission(int id)
    {
      MissionReceive missionReceive = new MissionReceive(id, (int) this.selectMissionType);
      missionReceive.OnRequestAsObservable<MissionReceive>().Subscribe<MissionReceive>((Action<MissionReceive>) (nwData =>
      {
        // The view is looked up when the response arrives, using selectMissionType as it is at
        // that moment.
        MissionContentView missionContentView = this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType));
        if ((UnityEngine.Object) missionContentView != (UnityEngine.Object) null)
        {
          missionContentView.ReceiveMission(nwData.ResponseData, id, this.missionFooterUI.CurrentCharacterID);
          this.SetActiveUI();
          // Re-evaluates the selected tab's badge from the view after the view has applied the
          // response.
          this.SetActiveReceiveSign(missionContentView.IsAchievementMission(false, 1));
        }
      }), (Action<Exception>) (ex =>
      {
        // A failure that is not a NetworkException becomes null here, and MissionErrorException
        // ignores null.
        NetworkException exception = ex as NetworkException;
        this.MissionErrorException(exception);
      })).AddTo((Component) this);
    }

    private void BulkReceiveMission()
    {
      // Sends the selected tab's type with the footer's current character ID; the response is
      // applied to the selected view in the same way as a single receive.
      MissionBulkReceive missionBulkReceive = new MissionBulkReceive((int) this.selectMissionType, this.missionFooterUI.CurrentCharacterID);
      missionBulkReceive.OnRequestAsObservable<MissionBulkReceive>().Subscribe<MissionBulkReceive>((Action<MissionBulkReceive>) (nwData =>
      {
        MissionContentView missionContentView = this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType));
        if ((UnityEngine.Object) missionContentView != (UnityEngine.Object) null)
        {
          missionContentView.BulkReceiveMission(nwData.ResponseData, this.missionFooterUI.CurrentCharacterID);
          this.SetActiveUI();
          this.SetActiveReceiveSign(missionContentView.IsAchievementMission(false, 1));
        }
      }), (Action<Exception>) (ex =>
      {
        NetworkException exception = ex as NetworkException;
        this.MissionErrorException(exception);
      })).AddTo((Component) this);
    }

    private void MissionErrorException(NetworkException ex)
    {
      // Handles only an Others-level error with error code 1810; any other error, or a null one,
      // returns without showing anything.
      if (ex == null || ex.ErrorLevel != ErrorLevel.Others || ex.ErrorCode != (short) 1810)
        return;
      // Opens a one-button dialog with the server's message, falling back to the localized mission
      // time-out text when that message is null or empty.
      DontDestroy<PopupManager>.Instance.CreateDefaultDialog().OpenYes(string.Empty, string.IsNullOrEmpty(ex.Message) ? LocalizeTextManager.GetText((Enum) TextType.NetworkError.MissionTimeOut) : ex.Message, LocalizeTextManager.GetText((Enum) TextType.Common.Close), true).Subscribe<int>((Action<int>) (val =>
      {
        // When the dialog emits, every cached view is destroyed and a new list is created, because
        // ClearContentView leaves the field null; then only the selected tab is reloaded, and the
        // other tabs load again on their next visit.
        this.ClearContentView();
        this.contentView = new List<MissionContentView>();
        this.LoadMission((Action) (() => this.SetActiveUI()));
      })).AddTo((Component) this);
    }

    private void ChangeMissionTab(MissionType missionType)
    {
      // Ignores a request for the tab already shown and any request while IsInitEnd is false.
      if (this.selectMissionType == missionType || !this.IsInitEnd)
        return;
      this.ShowContentView(missionType);
    }

    private void ShowContentView(MissionType missionType)
    {
      // Hides the old tab's view before selectMissionType changes, because SetActiveContentView
      // finds its view through the current selection.
      this.SetActiveContentView(false);
      this.selectMissionType = missionType;
      // A tab with no cached view is fetched and built, and its new view is created active;
      // otherwise the cached view is shown again without a request.
      if ((UnityEngine.Object) this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType)) == (UnityEngine.Object) null)
      {
        this.LoadMission(new Action(this.SetActiveUI));
      }
      else
      {
        this.SetActiveContentView(true);
        this.SetActiveUI();
      }
    }

    /// <summary>
    /// Requests the selected tab's list and, in every case, updates all four badges, builds a new
    /// view and then calls endAction if one was given; the cases differ in which view overload is
    /// used and in whether the footer characters and the countdown are set up.
    /// </summary>
    private void LoadMission(Action endAction = null)
    {
      switch (this.selectMissionType)
      {
        case MissionType.Daily:
          MissionDailyList missionDailyList = new MissionDailyList();
          missionDailyList.OnRequestAsObservable<MissionDailyList>().Subscribe<MissionDailyList>((Action<MissionDailyList>) (nwData =>
          {
            this.ReceiveTabs(nwData.ResponseData.ReceiveMission);
            this.CreateContentView(nwData.ResponseData.DailyMissionList);
            MissionContentView mContentView = this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType));
            if ((UnityEngine.Object) mContentView != (UnityEngine.Object) null)
            {
              // Daily passes 0 as the day part of the remaining time.
              mContentView.SetMissionTime(nwData.ResponseData.ResetTime, nwData.ResponseData.RemainingTimeMinute, nwData.ResponseData.RemainingTimeHour, 0);
              // Polls the view's CountDownTime every frame and re-renders the remaining-time text
              // on each change; a new subscription is added each time this response is handled.
              this.ObserveEveryValueChanged<Mission, int>((Func<Mission, int>) (_ => mContentView.CountDownTime), FrameCountType.Update).Subscribe<int>((Action<int>) (_ => this.CountDownMission())).AddTo((Component) this);
            }
            Action action = endAction;
            if (action == null)
              return;
            action();
          })).AddTo((Component) this);
          break;
        case MissionType.Weekly:
          MissionWeeklyList missionWeeklyList = new MissionWeeklyList();
          missionWeeklyList.OnRequestAsObservable<MissionWeeklyList>().Subscribe<MissionWeeklyList>((Action<MissionWeeklyList>) (nwData =>
          {
            this.ReceiveTabs(nwData.ResponseData.ReceiveMission);
            this.CreateContentView(nwData.ResponseData.WeeklyMissionList, nwData.ResponseData.ReceiveCharacterList);
            MissionContentView mContentView = this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType));
            if ((UnityEngine.Object) mContentView != (UnityEngine.Object) null)
            {
              // Weekly views are per character, so the footer gets their receive data and uses
              // SetActiveCharacterContent as its selection callback.
              this.missionFooterUI.InitCharacter(mContentView.CharacterReceiveDataArray, new Action<int>(this.SetActiveCharacterContent));
              mContentView.SetMissionTime(nwData.ResponseData.ResetTime, nwData.ResponseData.RemainingTimeMinute, nwData.ResponseData.RemainingTimeHour, nwData.ResponseData.RemainingTimeDay);
              this.ObserveEveryValueChanged<Mission, int>((Func<Mission, int>) (_ => mContentView.CountDownTime), FrameCountType.Update).Subscribe<int>((Action<int>) (_ => this.CountDownMission())).AddTo((Component) this);
            }
            Action action = endAction;
            if (action == null)
              return;
            action();
          })).AddTo((Component) this);
          break;
        case MissionType.Dancer:
          MissionDancerList missionDancerList = new MissionDancerList();
          missionDancerList.OnRequestAsObservable<MissionDancerList>().Subscribe<MissionDancerList>((Action<MissionDancerList>) (nwData =>
          {
            this.ReceiveTabs(nwData.ResponseData.ReceiveMission);
            this.CreateContentView(nwData.ResponseData.DancerMissionList, nwData.ResponseData.ReceiveCharacterList);
            MissionContentView mContentView = this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType));
            // Dancer sets up the footer characters but no reset time and no countdown.
            if ((UnityEngine.Object) mContentView != (UnityEngine.Object) null)
              this.missionFooterUI.InitCharacter(mContentView.CharacterReceiveDataArray, new Action<int>(this.SetActiveCharacterContent));
            Action action = endAction;
            if (action == null)
              return;
            action();
          })).AddTo((Component) this);
          break;
        case MissionType.Coach:
          MissionCoachList missionCoachList = new MissionCoachList();
          missionCoachList.OnRequestAsObservable<MissionCoachList>().Subscribe<MissionCoachList>((Action<MissionCoachList>) (nwData =>
          {
            this.ReceiveTabs(nwData.ResponseData.ReceiveMission);
            // Coach uses the plain mission list, with no character data and no timer.
            this.CreateContentView(nwData.ResponseData.CoachMissionList);
            Action action = endAction;
            if (action == null)
              return;
            action();
          })).AddTo((Component) this);
          break;
      }
    }

    /// <summary>
    /// Sets all four badges at once from the flags in any list response, so tabs that are not
    /// loaded yet still show their state.
    /// </summary>
    private void ReceiveTabs(CommonMission.ReceiveMissionData data)
    {
      this.dailyNoticeSign.gameObject.SetActive(data.IsDaily);
      this.weeklyNoticeSign.gameObject.SetActive(data.IsWeekly);
      this.dancerNoticeSign.gameObject.SetActive(data.IsDancer);
      this.coachNoticeSign.gameObject.SetActive(data.IsCoach);
    }

    /// <summary>
    /// Updates only the selected tab's badge and leaves the others as the last list response set
    /// them.
    /// </summary>
    private void SetActiveReceiveSign(bool isActive)
    {
      switch (this.selectMissionType)
      {
        case MissionType.Daily:
          this.dailyNoticeSign.gameObject.SetActive(isActive);
          break;
        case MissionType.Weekly:
          this.weeklyNoticeSign.gameObject.SetActive(isActive);
          break;
        case MissionType.Dancer:
          this.dancerNoticeSign.gameObject.SetActive(isActive);
          break;
        case MissionType.Coach:
          this.coachNoticeSign.gameObject.SetActive(isActive);
          break;
      }
    }

    /// <summary>
    /// Overload for daily and coach lists; the clone is activated because the template is hidden,
    /// and its receive buttons call back into ReceiveMission.
    /// </summary>
    private void CreateContentView(CommonMission.MissionData[] missionDataList)
    {
      MissionContentView missionContentView = UnityEngine.Object.Instantiate<MissionContentView>(this.missionContentView, this.viewParent);
      ((Component) missionContentView).gameObject.SetActive(true);
      missionContentView.SetView(missionDataList, this.selectMissionType, new Action<int>(this.ReceiveMission));
      this.contentView.Add(missionContentView);
      // Keeps x and z and sets the parent's local y to 0 after each new view.
      this.viewParent.localPosition = new Vector3(((Component) this.viewParent).transform.localPosition.x, 0.0f, ((Component) this.viewParent).transform.localPosition.z);
    }

    /// <summary>
    /// Overload for weekly and dancer lists, which also take per-character receive data and start
    /// at the footer's current character.
    /// </summary>
    private void CreateContentView(
      CommonMission.CharacterMissionData[] missionDataList,
      CommonMission.CharacterReceiveMissionData[] receiveDataList)
    {
      MissionContentView missionContentView = UnityEngine.Object.Instantiate<MissionContentView>(this.missionContentView, this.viewParent);
      ((Component) missionContentView).gameObject.SetActive(true);
      missionContentView.SetView(missionDataList, receiveDataList, this.selectMissionType, this.missionFooterUI.CurrentCharacterID, new Action<int>(this.ReceiveMission));
      this.contentView.Add(missionContentView);
      this.viewParent.localPosition = new Vector3(((Component) this.viewParent).transform.localPosition.x, 0.0f, ((Component) this.viewParent).transform.localPosition.z);
    }

    /// <summary>
    /// Shows or hides only the view for the current selection, and does nothing if that tab has no
    /// view yet.
    /// </summary>
    private void SetActiveContentView(bool isActive)
    {
      MissionContentView missionContentView = this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType));
      if (!((UnityEngine.Object) missionContentView != (UnityEngine.Object) null))
        return;
      ((Component) missionContentView).gameObject.SetActive(isActive);
      this.viewParent.localPosition = new Vector3(((Component) this.viewParent).transform.localPosition.x, 0.0f, ((Component) this.viewParent).transform.localPosition.z);
    }

    private void SetActiveUI()
    {
      MissionContentView missionContentView = this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType));
      if ((UnityEngine.Object) missionContentView != (UnityEngine.Object) null)
      {
        // The footer state depends on the view's answer for the footer's current character.
        this.missionFooterUI.SetFooter(this.selectMissionType, missionContentView.IsAchievementMission(true, this.missionFooterUI.CurrentCharacterID));
        // Only weekly and dancer views have per-character content, so only they sync the shown
        // character and the footer's character badges.
        if (this.selectMissionType == MissionType.Weekly || this.selectMissionType == MissionType.Dancer)
        {
          missionContentView.SetActiveCharacterContent(this.missionFooterUI.CurrentCharacterID);
          this.missionFooterUI.SetReceiveCharacterData(missionContentView.CharacterReceiveDataArray);
        }
      }
      // Both time methods run even when no view matches; each of them then returns early.
      this.SetActiveMissionTime();
      this.CountDownMission();
    }

    /// <summary>
    /// Builds the remaining-time text from the view's stored day, hour and minute minus
    /// CountDownTime minutes, borrowing at most one hour and one day.
    /// </summary>
    private void CountDownMission()
    {
      MissionContentView missionContentView = this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType));
      if ((UnityEngine.Object) missionContentView == (UnityEngine.Object) null)
        return;
      int remainingDay = missionContentView.RemainingDay;
      int num1 = missionContentView.RemainingHour;
      // Example: day 1, hour 0, minute 5 and CountDownTime 10 give minute -5, so minute 55 and
      // hour -1, then day 0 and hour 23, shown as hours and minutes 23 and 55.
      int num2 = missionContentView.RemainingMinute - missionContentView.CountDownTime;
      if (num2 < 0)
      {
        num2 += 60;
        --num1;
        if (num1 < 0 && remainingDay > 0)
        {
          --remainingDay;
          num1 += 24;
        }
      }
      // With day 0, hour 0, minute 5 and CountDownTime 10, no day can be borrowed, the hour stays
      // -1 and the end-soon text is shown; any positive day count shows days only.
      if (remainingDay <= 0 && num1 <= 0)
        this.remainingTimeText.text = LocalizeTextManager.GetText((Enum) TextType.Mission.RemainingEndSoon);
      else if (remainingDay > 0)
        this.remainingTimeText.text = string.Format(LocalizeTextManager.GetText((Enum) TextType.Mission.RemainingDay), (object) remainingDay);
      else
        this.remainingTimeText.text = string.Format(LocalizeTextManager.GetText((Enum) TextType.Mission.RemainingHourAndMiniute), (object) num1, (object) num2);
    }

    /// <summary>
    /// Daily and weekly show the time field with their own labels and format the view's ResetTime
    /// into the reset text; dancer and coach hide the field.
    /// </summary>
    private void SetActiveMissionTime()
    {
      MissionContentView missionContentView = this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType));
      if ((UnityEngine.Object) missionContentView == (UnityEngine.Object) null)
        return;
      switch (this.selectMissionType)
      {
        case MissionType.Daily:
          this.remaingTimeField.SetActive(true);
          this.remainingMissionText.text = LocalizeTextManager.GetText((Enum) TextType.Mission.RemainingDaily);
          this.resetText.text = string.Format(LocalizeTextManager.GetText((Enum) TextType.Mission.ResetDaily), (object) missionContentView.ResetTime);
          break;
        case MissionType.Weekly:
          this.remaingTimeField.SetActive(true);
          this.remainingMissionText.text = LocalizeTextManager.GetText((Enum) TextType.Mission.RemainingWeekly);
          this.resetText.text = string.Format(LocalizeTextManager.GetText((Enum) TextType.Mission.ResetWeekly), (object) missionContentView.ResetTime);
          break;
        default:
          this.remaingTimeField.SetActive(false);
          break;
      }
    }

    /// <summary>
    /// Footer selection callback: switches the view to the chosen character, then refreshes the
    /// footer using the footer's CurrentCharacterID.
    /// </summary>
    private void SetActiveCharacterContent(int charaID)
    {
      MissionContentView missionContentView = this.contentView.FirstOrDefault<MissionContentView>((Func<MissionContentView, bool>) (v => v.ViewMissionType == this.selectMissionType));
      if (!((UnityEngine.Object) missionContentView != (UnityEngine.Object) null))
        return;
      missionContentView.SetActiveCharacterContent(charaID);
      this.missionFooterUI.SetFooter(this.selectMissionType, missionContentView.IsAchievementMission(true, this.missionFooterUI.CurrentCharacterID));
    }

    /// <summary>
    /// Destroys each view's GameObject, then empties the list and sets the field to null.
    /// </summary>
    private void ClearContentView()
    {
      for (int index = 0; index < this.contentView.Count; ++index)
      {
        UnityEngine.Object.Destroy((UnityEngine.Object) ((Component) this.contentView[index]).gameObject);
        this.contentView[index] = (MissionContentView) null;
      }
      this.contentView.Clear();
      this.contentView = (List<MissionContentView>) null;
    }

    /// <summary>
    /// Destroys the cached views together with this screen.
    /// </summary>
    private void OnDestroy() => this.ClearContentView();
  }
}
