/*
 * Sets the left and right face icons to the lead characters of the player and rival decks once the
 * battle has started.
 */
using CommonEnums;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.DanceBattle.UI
{
    /// <summary>
    /// ミニドル表示用
    /// </summary>
    public class TeamDancerUI : MonoBehaviour
    {
        [SerializeField]
        Image userImageIcon;

        [SerializeField]
        Image rivalImageIcon;

        [SerializeField]
        Sprite[] faceIconLeftSprites;

        [SerializeField]
        Sprite[] faceIconRightSprites;

        void Start()
        {
            // Checks every frame until the battle, its stage data and IsStartRP are all ready,
            // then runs once.
            this.UpdateAsObservable()
                .Where(_ => DanceBattleUtility.DanceBattle != null &&
                       DanceBattleUtility.DanceBattle.StageData != null &&
                       DanceBattleUtility.DanceBattle.IsStartRP.Value)
                .Take(1)
                .Subscribe(_ =>
                {
                    // The deck's first character's position in CharacterIDs is used as the sprite
                    // index.
                    var playerCharacterIndex = System.Array.IndexOf(global::CommonEnums.CommonEnums.CharacterIDs, DanceBattleUtility.DanceBattle.StageData.PlayerTeamDeck.GetCharacterID(0));
                    var rivalCharacterIndex = System.Array.IndexOf(global::CommonEnums.CommonEnums.CharacterIDs, DanceBattleUtility.DanceBattle.StageData.RivalTeamDeck.GetCharacterID(0));

                    // An index past the end of the sprite array falls back to the first sprite.
                    userImageIcon.sprite = playerCharacterIndex < faceIconLeftSprites.Length ? faceIconLeftSprites[playerCharacterIndex] : faceIconLeftSprites[0];
                    rivalImageIcon.sprite = rivalCharacterIndex < faceIconRightSprites.Length ? faceIconRightSprites[rivalCharacterIndex]: faceIconRightSprites[0];
                })
                .AddTo(gameObject);
        }
    }
}
