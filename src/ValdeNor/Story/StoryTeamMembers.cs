/*
 * Shows one team's name and member portraits, steps through the official teams with wrap-around,
 * and caches loaded portraits by character ID. ChangeTeam must be called before OnClickCharacter
 * or any team change, because SetTeamDancer pushes every displayed team into the subject
 * ChangeTeam creates. OnClickCharacter sets the team, fills the display and returns a fresh
 * subject for character picks. Each call to either method replaces its subject, so earlier
 * subscribers receive no further values.
 */
using System;
using Game.FlickTrigger;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Character;
using System.Collections.Generic;

namespace ValdeNor.Story
{
    public class StoryTeamMembers : MonoBehaviour
    {
        [SerializeField]
        private FlickTrigger flickTrigger;

        [SerializeField]
        private Button leftButton;
        [SerializeField]
        private Button rightButton;

        [SerializeField]
        private Text teamNameText;
        [SerializeField]
        private Image[] charactersImage;
        [SerializeField]
        private Button[] charactersButton;
        [SerializeField]
        private GameObject[] newIcons;

        public CommonEnums.TeamID TeamID { get { return teamID; } }

        private CommonEnums.CharacterID[] characterIDs;

        private Subject<CommonEnums.CharacterID> result;

        /// <summary>
        /// 選択チームID
        /// </summary>
        private CommonEnums.TeamID teamID = CommonEnums.TeamID.MerryPanic;
        /// <summary>
        /// 移動方向
        /// </summary>
        private int direction;
        /// <summary>
        /// キャラクター画像キャッシュ
        /// </summary>
        private Dictionary<int, Sprite> characterSpriteDict = new Dictionary<int, Sprite>();

        public IObservable<CommonEnums.TeamID> ChangeTeam()
        {
            // A new subject is created on every call, and the previous one is not completed.
            resultTeam = new Subject<CommonEnums.TeamID>();
            return resultTeam.AsObservable();
        }

        public IObservable<CommonEnums.CharacterID> OnClickCharacter(CommonEnums.TeamID teamID = CommonEnums.TeamID.MerryPanic)
        {
            this.teamID = teamID;
            SetTeamDancer();
            result = new Subject<CommonEnums.CharacterID>();
            return result.AsObservable();
        }

        private void ChangeTeamMembers(int dir)
        {
            // Team IDs are stepped by enum arithmetic and wrap at both ends. With 4 official
            // teams, stepping +1 from team 4 gives 5, which wraps to MerryPanic. Stepping -1 to 0
            // wraps to team 4.
            teamID += dir;

            if ((int)teamID > CharacterManager.Instance.GetOfficialTeamCount())
            {
                teamID = CommonEnums.TeamID.MerryPanic;
            }

            if (teamID <= 0)
            {
                teamID = (CommonEnums.TeamID)CharacterManager.Instance.GetOfficialTeamCount();
            }

            SetTeamDancer();
            direction = 0;
        }

        private void SetTeamDancer()
        {
            teamNameText.text = CommonEnums.CommonEnums.GetTeamName(teamID);
            characterIDs = CommonEnums.CommonEnums.GetTeamCharacterIDs(teamID);

            // メンバー分の画像をアクティブにする
            for (int i = 0; i < characterIDs.Length; i++)
            {
                // Each member's portrait goes into the image slot with the same index.
                LoadCharacterImage(i, (int)characterIDs[i]);
            }

            resultTeam.OnNext(teamID);
        }

        private void LoadCharacterImage(int index, int charaID)
        {
            // A cached sprite is shown at once, with no load.
            if (characterSpriteDict.ContainsKey(charaID))
            {
                charactersImage[index].sprite = characterSpriteDict[charaID];
                charactersImage[index].color = Color.white;
                return;
            }

            // The slot is hidden while loading so the previous team's portrait does not stay
            // visible.
            charactersImage[index].color = Color.clear;

            StoryManager.Instance.LoadCharacterImage(charaID, (sprite) =>
            {
                // The bounds check covers a switch to a team with fewer members before the load
                // finished.
                bool isCurrent = index < characterIDs.Length && (int)characterIDs[index] == charaID;
                if (sprite == null)
                {
                    if (isCurrent)
                    {
                        charactersImage[index].color = Color.clear;
                    }
                    return;
                }

                // The index is captured, so the sprite is shown only if the slot still holds this
                // character when the load ends.
                if (isCurrent)
                {
                    charactersImage[index].sprite = sprite;
                    charactersImage[index].color = Color.white;
                }
                // The sprite is cached even if the slot has moved on, so a later visit shows it
                // immediately. The first sprite cached for an ID is kept.
                if (!characterSpriteDict.ContainsKey(charaID))
                {
                    characterSpriteDict[charaID] = sprite;
                }
            });
        }

        /// <summary>
        /// index is the image slot position, matching the order of the team's characterIDs.
        /// </summary>
        public void SetBadge(int index, bool isNew)
        {
            // 未閲覧フラグ設定
            newIcons[index].SetActive(isNew);
        }
        private Subject<CommonEnums.TeamID> resultTeam;

        public CommonEnums.TeamID GetTeamID()
        {
            return teamID;
        }

        private void OnDestroy()
        {
            // Cached sprites are released when the component is destroyed.
            characterSpriteDict.Clear();
            characterSpriteDict = null;
        }

    }
}
