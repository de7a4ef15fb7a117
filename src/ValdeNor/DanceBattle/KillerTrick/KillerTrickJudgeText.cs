/*
 * Sets its Text once in Awake to a localized label: the advantage text for Win or Lose, and the
 * draw text for any other Judge value.
 */
using ValdeNor.LocalizeText;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.DanceBattle.KillerTrick
{
    [RequireComponent(typeof(Text))]
    public class KillerTrickJudgeText : MonoBehaviour
    {
        private void Awake()
        {
            // Falls back to the Text on this object, which RequireComponent guarantees, when none
            // was assigned.
            if(text == null)
            {
                text = GetComponent<Text>();
            }

            if(judge == Judge.Win || judge == Judge.Lose)
            {
                text.text = LocalizeTextManager.GetText(LocalizeText.TextType.DanceBattle.Advantage);
            }
            else
            {
                text.text = LocalizeTextManager.GetText(LocalizeText.TextType.DanceBattle.Draw);
            }
        }

        [SerializeField]
        private Text text;

        [SerializeField]
        private Judge judge;
    }
}
