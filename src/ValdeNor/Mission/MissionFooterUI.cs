using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Mission
{
  /// <summary>
  /// The mission screen's footer: the bulk claim buttons and, for the per-character types, the row
  /// of characters to choose from.
  /// </summary>
  public class MissionFooterUI : MonoBehaviour
  {
    [SerializeField]
    private Button bulkButton = (Button) null;
    [SerializeField]
    private Button characterBulkButton = (Button) null;
    [SerializeField]
    private GameObject characterField = (GameObject) null;
    [SerializeField]
    private MissionCharacterContent characterContentPrefab = (MissionCharacterContent) null;
    [SerializeField]
    private Transform characterParent = (Transform) null;

    private List<MissionCharacterContent> characterContents = new List<MissionCharacterContent>();
    private Action<int> onSelectCharacter;

    /// <summary>The character chosen in the row; 0 until a per-character list is shown.</summary>
    public int CurrentCharacterID { get; private set; }

    public IObservable<Unit> BulkButtonOnClick() => this.bulkButton.OnClickAsObservable();

    public IObservable<Unit> CharacterBulkButtonOnClick() => this.characterBulkButton.OnClickAsObservable();

    /// <summary>
    /// Builds the character row once and picks its first character; onSelect runs for each later
    /// pick with the picked character.
    /// </summary>
    public void InitCharacter(MissionCharacterInfo[] infos, Action<int> onSelect)
    {
      this.onSelectCharacter = onSelect;
      if (this.characterContents.Count == 0)
      {
        foreach (MissionCharacterInfo info in infos ?? new MissionCharacterInfo[0])
        {
          MissionCharacterContent content = UnityEngine.Object.Instantiate<MissionCharacterContent>(this.characterContentPrefab, this.characterParent);
          content.gameObject.SetActive(true);
          content.SetCharacter(info);
          Button button = content.GetComponentInChildren<Button>(true);
          if ((UnityEngine.Object) button != (UnityEngine.Object) null)
            button.OnClickAsObservable().Subscribe<Unit>((Action<Unit>) (_ => this.SelectCharacter(content.CharacterID))).AddTo((Component) content);
          this.characterContents.Add(content);
        }
      }
      if (this.CurrentCharacterID == 0 && this.characterContents.Count > 0)
        this.CurrentCharacterID = this.characterContents[0].CharacterID;
      this.SetReceiveCharacterData(infos);
    }

    /// <summary>
    /// The per-character types use the character bulk button and show the character row; the
    /// others use the plain bulk button. Either is usable only when something can be claimed.
    /// </summary>
    public void SetFooter(MissionType missionType, bool isReceivable)
    {
      bool isCharacterType = missionType == MissionType.Weekly || missionType == MissionType.Dancer;
      this.characterField.SetActive(isCharacterType);
      this.bulkButton.gameObject.SetActive(!isCharacterType);
      this.characterBulkButton.gameObject.SetActive(isCharacterType);
      this.bulkButton.interactable = isReceivable;
      this.characterBulkButton.interactable = isReceivable;
    }

    /// <summary>Updates each character's notice sign.</summary>
    public void SetReceiveCharacterData(MissionCharacterInfo[] infos)
    {
      foreach (MissionCharacterInfo info in infos ?? new MissionCharacterInfo[0])
      {
        MissionCharacterContent content = this.characterContents.FirstOrDefault<MissionCharacterContent>(c => c.CharacterID == info.CharacterID);
        if ((UnityEngine.Object) content != (UnityEngine.Object) null)
          content.SetNoticeSign(info.IsActiveSign);
      }
    }

    private void SelectCharacter(int charaID)
    {
      if (this.CurrentCharacterID == charaID)
        return;
      this.CurrentCharacterID = charaID;
      this.onSelectCharacter?.Invoke(charaID);
    }
  }
}
