/*
 * Shows the skill popup with the skill's name and a character icon set through SetCharacterSprite.
 * Active fades the board in and then out on the battle's own clock. It ignores new requests until
 * the fade-out finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.UIUtility;
using ValdeNor.DanceBattle.Skill;
using System;
using VELBEVEX.AssetBundle;
using UniRx;

namespace ValdeNor.DanceBattle.UI
{
    public class SkillBoard : MonoBehaviour
    {
        [SerializeField] private FadeUICanvasGroup fadeUI;
        [SerializeField] private Image skillFaceicon;
        [SerializeField] private Image skillImage;
        [SerializeField] private NumberSpriteController skillEffectValue;
        [SerializeField] private Text skillName;
        const string iconFormat = "CharacterImages/CharaShoulderUp/chrImg_S_{0:D2}";

        public void Active(int value, string skillName)
        {
            if (fadeUI.IsBusy) return;

            this.skillName.text = skillName;

            var startTime = DanceBattleUtility.DanceBattle.ElapsedTime;
            // The fade is timed against DanceBattle.ElapsedTime, not frame time. startTime is
            // captured by the closure and reset when the fade-in ends, so the fade-out also counts
            // from zero.
            fadeUI.TakeTime = () => { return DanceBattleUtility.DanceBattle.ElapsedTime - startTime; };
            fadeUI.IsBusy = true;

            fadeUI.FadeIn(() =>
            {
                startTime = DanceBattleUtility.DanceBattle.ElapsedTime;
                fadeUI.FadeOut(() =>
                {
                    fadeUI.IsBusy = false;
                });
            });
        }

        public void SetCharacterSprite(CommonEnums.CharacterID characterID)
        {
            // The icon path pads the ID to two digits, so ID 3 loads chrImg_S_03. Load errors are
            // passed to ignore(). Finally assigns whatever was loaded and makes the image
            // transparent when nothing arrived.
            Sprite charaIcon = null;

            // キャラアイコン
            AssetLoader.LoadAsObservable<Sprite>(string.Format(iconFormat, (int)characterID), retryHandlingEvent: (ex, retry, critical, ignore) =>
            {
                ignore();
            })
                .Finally(() =>
                {
                    skillFaceicon.sprite = charaIcon;

                    if (charaIcon == null)
                    {
                        skillFaceicon.color = Color.clear;
                    }
                })
                .Subscribe(
                    _sprite =>
                {
                    charaIcon = _sprite;

                }
                )
                .AddTo(gameObject);
        }
    }
}
