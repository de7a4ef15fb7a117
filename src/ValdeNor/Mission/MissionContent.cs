/*
 * Renders one mission row from server data: the description, then either the progress count and
 * fill bar or the achievement date, then the reward item with its count, and finally a receive
 * button whose look follows the mission state. SetContent stores the identifiers and state and
 * then lets SetReceiveButton pick the button layout. ChangeReceived later moves the row to the
 * received state without new mission data.
 */
using static VELBEVEX.Network.CommonMission;
using ValdeNor.Item;
using ValdeNor.LocalizeText;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Mission
{
  public class MissionContent : MonoBehaviour
  {
    [SerializeField]
    private Text missionText = (Text) null;
    [SerializeField]
    private Text achievementText = (Text) null;
    [SerializeField]
    private Image filledImage = (Image) null;
    [SerializeField]
    private GameObject achievementDateField = (GameObject) null;
    [SerializeField]
    private Text achievementDateText = (Text) null;
    [SerializeField]
    private Transform itemParent = (Transform) null;
    [SerializeField]
    private Text itemCountText = (Text) null;
    [SerializeField]
    private CanvasGroup itemGroup = (CanvasGroup) null;
    /// <summary>
    /// Alpha applied to the reward group once the mission is received; 0.2 by default.
    /// </summary>
    [SerializeField]
    private float itemReceivedAlpha = 0.2f;
    [SerializeField]
    private Button receiveButton = (Button) null;
    [SerializeField]
    private Image receiveImage = (Image) null;
    [SerializeField]
    private Image challengingImage = (Image) null;
    [SerializeField]
    private Text receiveButtonText = (Text) null;
    [SerializeField]
    private GameObject receivedObj = (GameObject) null;
    [SerializeField]
    private Color receivedLeftBGColor = new Color();
    [SerializeField]
    private Image leftBG = (Image) null;

    public int MissionID { get; private set; }

    public MissionType missionType { get; private set; }

    public MissionState MissionState { get; private set; }

    public int CharacterID { get; private set; }

    /// <summary>
    /// The server's integer State is cast straight to MissionState; a received mission shows only
    /// its date and leaves the progress text and bar unset, while any other state shows its
    /// progress as a count and as a fraction.
    /// </summary>
    public void SetContent(MissionData missionData, MissionType mType, int charaID)
    {
      this.MissionID = missionData.MissionId;
      this.missionType = mType;
      this.MissionState = (MissionState) missionData.State;
      this.CharacterID = charaID;
      this.missionText.text = missionData.MissionDescription;
      this.achievementDateField.SetActive(this.MissionState == MissionState.Received);
      if (this.MissionState == MissionState.Received)
      {
        this.achievementDateText.text = missionData.AchievementDate;
      }
      else
      {
        this.achievementText.text = string.Format("{0} / {1}", (object) missionData.AchievementNum, (object) missionData.MaxAchievementNum);
        // Example: AchievementNum 3 and MaxAchievementNum 5 give "3 / 5" and a fill of 0.6; both
        // values are cast to float, so the division keeps its fraction.
        this.filledImage.fillAmount = (float) missionData.AchievementNum / (float) missionData.MaxAchievementNum;
      }
      this.itemCountText.text = missionData.MissionReward.ItemCount.ToString();
      // The reward icon is created under itemParent at 50 by 50, using the reward's item type.
      ItemManager.Instance.CreateItemImage(missionData.MissionReward.ItemId, this.itemParent, new Vector2(50f, 50f), (ItemType) missionData.MissionReward.ItemType);
      this.SetReceiveButton();
    }

    /// <summary>
    /// Achievement shows a clickable receive button; NotAchieved shows a disabled button with the
    /// challenging graphic as its target; Received hides the button, shows the received marker,
    /// recolors the left background and dims the reward group to itemReceivedAlpha. Any other state
    /// changes nothing.
    /// </summary>
    private void SetReceiveButton()
    {
      switch (this.MissionState)
      {
        case MissionState.Achievement:
          ((Component) this.receiveButton).gameObject.SetActive(true);
          ((Component) this.receiveImage).gameObject.SetActive(true);
          ((Component) this.challengingImage).gameObject.SetActive(false);
          ((Selectable) this.receiveButton).targetGraphic = (Graphic) this.receiveImage;
          ((Selectable) this.receiveButton).interactable = true;
          this.receivedObj.SetActive(false);
          this.receiveButtonText.text = LocalizeTextManager.GetText((Enum) TextType.Mission.AchievementText);
          break;
        case MissionState.NotAchieved:
          ((Component) this.receiveButton).gameObject.SetActive(true);
          ((Component) this.receiveImage).gameObject.SetActive(false);
          ((Component) this.challengingImage).gameObject.SetActive(true);
          ((Selectable) this.receiveButton).targetGraphic = (Graphic) this.challengingImage;
          ((Selectable) this.receiveButton).interactable = false;
          this.receivedObj.SetActive(false);
          this.receiveButtonText.text = LocalizeTextManager.GetText((Enum) TextType.Mission.NotAchievedText);
          break;
        case MissionState.Received:
          ((Component) this.receiveButton).gameObject.SetActive(false);
          this.receivedObj.SetActive(true);
          ((Graphic) this.leftBG).color = this.receivedLeftBGColor;
          this.itemGroup.alpha = this.itemReceivedAlpha;
          break;
      }
    }

    /// <summary>
    /// Marks the row as received without new mission data and shows the given date string as it is.
    /// </summary>
    public void ChangeReceived(string date)
    {
      this.MissionState = MissionState.Received;
      this.SetReceiveButton();
      this.achievementDateField.SetActive(true);
      this.achievementDateText.text = date;
    }
  }
}
