using Game.Require;
using VELBEVEX.Network;
using ValdeNor.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Mission
{
  /// <summary>
  /// The list of one mission type: one row per mission (per character for Weekly and Dancer),
  /// the claims made from it, and the reset countdown that Mission shows.
  /// </summary>
  public class MissionContentView : MonoBehaviour
  {
    [SerializeField]
    private MissionContent missionContentPrefab = (MissionContent) null;
    [SerializeField]
    private Transform contentParent = (Transform) null;

    private List<MissionContent> contentList = new List<MissionContent>();
    private Action<int> onReceive;

    public MissionType ViewMissionType { get; private set; }

    /// <summary>
    /// The characters of a per-character list with their notice signs (a mission to claim); empty
    /// for the other types.
    /// </summary>
    public MissionCharacterInfo[] CharacterReceiveDataArray { get; private set; } = new MissionCharacterInfo[0];

    public string ResetTime { get; private set; }

    public int RemainingDay { get; private set; }

    public int RemainingHour { get; private set; }

    public int RemainingMinute { get; private set; }

    /// <summary>Whole minutes passed since SetMissionTime.</summary>
    public int CountDownTime { get; private set; }

    public void SetView(CommonMission.MissionData[] missionDataList, MissionType missionType, Action<int> onReceive)
    {
      this.ViewMissionType = missionType;
      this.onReceive = onReceive;
      foreach (CommonMission.MissionData missionData in missionDataList ?? new CommonMission.MissionData[0])
        this.CreateContent(missionData, 0);
      this.SortContents();
    }

    public void SetView(
      CommonMission.CharacterMissionData[] missionDataList,
      CommonMission.CharacterReceiveMissionData[] receiveDataList,
      MissionType missionType,
      int charaID,
      Action<int> onReceive)
    {
      this.ViewMissionType = missionType;
      this.onReceive = onReceive;
      foreach (CommonMission.CharacterMissionData characterMission in missionDataList ?? new CommonMission.CharacterMissionData[0])
      {
        foreach (CommonMission.MissionData missionData in characterMission.MissionList ?? new CommonMission.MissionData[0])
          this.CreateContent(missionData, characterMission.CharacterId);
      }
      this.CharacterReceiveDataArray = (receiveDataList ?? new CommonMission.CharacterReceiveMissionData[0])
        .Select<CommonMission.CharacterReceiveMissionData, MissionCharacterInfo>(r => new MissionCharacterInfo(r.CharacterId, r.IsReceive)).ToArray<MissionCharacterInfo>();
      this.SortContents();
      this.SetActiveCharacterContent(charaID);
    }

    /// <summary>
    /// Keeps the server's remaining time and starts counting the minutes that pass, so the text
    /// shown can count down without asking the server again.
    /// </summary>
    public void SetMissionTime(string resetTime, int remainingMinute, int remainingHour, int remainingDay)
    {
      this.ResetTime = resetTime;
      this.RemainingMinute = remainingMinute;
      this.RemainingHour = remainingHour;
      this.RemainingDay = remainingDay;
      this.CountDownTime = 0;
      Observable.Interval(TimeSpan.FromMinutes(1.0)).Subscribe<long>((Action<long>) (_ => ++this.CountDownTime)).AddTo((Component) this);
    }

    /// <summary>Shows only the rows of the character; the other types show every row.</summary>
    public void SetActiveCharacterContent(int charaID)
    {
      bool isCharacterType = this.ViewMissionType == MissionType.Weekly || this.ViewMissionType == MissionType.Dancer;
      foreach (MissionContent content in this.contentList)
        content.gameObject.SetActive(!isCharacterType || content.CharacterID == charaID);
    }

    /// <summary>
    /// Whether a mission can be claimed: of the given character when isCharacterOnly (for the
    /// per-character types), else of the whole list.
    /// </summary>
    public bool IsAchievementMission(bool isCharacterOnly, int charaID)
    {
      bool isCharacterType = this.ViewMissionType == MissionType.Weekly || this.ViewMissionType == MissionType.Dancer;
      return this.contentList.Any<MissionContent>(c => c.MissionState == MissionState.Achievement && (!isCharacterOnly || !isCharacterType || c.CharacterID == charaID));
    }

    /// <summary>Marks the claimed row received and shows what it gave.</summary>
    public void ReceiveMission(MissionReceive.ResponseBody.BasicData data, int id, int charaID)
    {
      bool isCharacterType = this.ViewMissionType == MissionType.Weekly || this.ViewMissionType == MissionType.Dancer;
      MissionContent content = this.contentList.FirstOrDefault<MissionContent>(c => c.MissionID == id && (!isCharacterType || c.CharacterID == charaID));
      if ((UnityEngine.Object) content != (UnityEngine.Object) null)
        content.ChangeReceived(data.ReceiveDate);
      this.AfterReceive(data.MissionReward != null ? new VELBEVEX.Network.Common.RewardData[] { data.MissionReward } : null);
    }

    /// <summary>Marks every claimable row (of the character, for the per-character types) received.</summary>
    public void BulkReceiveMission(MissionBulkReceive.ResponseBody.BasicData data, int charaID)
    {
      bool isCharacterType = this.ViewMissionType == MissionType.Weekly || this.ViewMissionType == MissionType.Dancer;
      foreach (MissionContent content in this.contentList.Where<MissionContent>(c => c.MissionState == MissionState.Achievement && (!isCharacterType || c.CharacterID == charaID)).ToList<MissionContent>())
        content.ChangeReceived(data.ReceiveDate);
      this.AfterReceive(data.MissionRewardList);
    }

    private void AfterReceive(VELBEVEX.Network.Common.RewardData[] rewardList)
    {
      this.SortContents();
      // Each character's sign follows whether any of its rows can still be claimed.
      this.CharacterReceiveDataArray = this.CharacterReceiveDataArray
        .Select<MissionCharacterInfo, MissionCharacterInfo>(info => new MissionCharacterInfo(info.CharacterID, this.contentList.Any<MissionContent>(c => c.CharacterID == info.CharacterID && c.MissionState == MissionState.Achievement))).ToArray<MissionCharacterInfo>();
      if (rewardList != null && rewardList.Length > 0)
        DontDestroy<PopupManager>.Instance.OpenRewardPopup(rewardList.Select<VELBEVEX.Network.Common.RewardData, RewardData>(r => new RewardData(r)).ToArray<RewardData>(), string.Empty);
    }

    private void CreateContent(CommonMission.MissionData missionData, int charaID)
    {
      MissionContent content = UnityEngine.Object.Instantiate<MissionContent>(this.missionContentPrefab, this.contentParent);
      content.gameObject.SetActive(true);
      content.SetContent(missionData, this.ViewMissionType, charaID);
      // The row's own button claims it, and only while it is achieved.
      foreach (Button button in content.GetComponentsInChildren<Button>(true))
        button.OnClickAsObservable().Where<Unit>(_ => content.MissionState == MissionState.Achievement).Subscribe<Unit>((Action<Unit>) (_ => this.onReceive?.Invoke(content.MissionID))).AddTo((Component) content);
      this.contentList.Add(content);
    }

    /// <summary>Claimable rows first, then rows in progress, then received ones.</summary>
    private void SortContents()
    {
      List<MissionContent> sorted = this.contentList.OrderBy<MissionContent, MissionState>(c => c.MissionState).ThenBy<MissionContent, int>(c => c.MissionID).ToList<MissionContent>();
      for (int index = 0; index < sorted.Count; ++index)
        sorted[index].transform.SetSiblingIndex(index);
    }

    private void OnDestroy()
    {
      this.contentList.Clear();
      this.onReceive = (Action<int>) null;
    }
  }
}
