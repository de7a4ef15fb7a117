/*
 * Shows one character's icon in the mission screen and keeps that character's ID. SetCharacter
 * sets the notice sign from the given info, and SetNoticeSign can toggle it again later.
 */
using ValdeNor.Character;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Mission
{
  public class MissionCharacterContent : MonoBehaviour
  {
    [SerializeField]
    private Image characterImage = (Image) null;
    [SerializeField]
    private GameObject noticeSign = (GameObject) null;

    public int CharacterID { get; private set; }

    public void SetCharacter(MissionCharacterInfo info)
    {
      this.CharacterID = info.CharacterID;
      CharacterManager.Instance.LoadCharaIcon(info.CharacterID, this.characterImage);
      this.SetNoticeSign(info.IsActiveSign);
    }

    public void SetNoticeSign(bool isActiveSign) => this.noticeSign.SetActive(isActiveSign);
  }
}
