using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Card;
using ValdeNor.Team;

namespace ValdeNor.Menu
{
    public partial class TeamSelect
    {
        /// <summary>
        /// What the TeamSelect scene held: a slot a dancer of the team on the left field, with the
        /// dancer's card and the texts of its level and its active, stylish and elegant values.
        /// Set here as the scene file would, where it set none.
        /// </summary>
        private void BuildDancers()
        {
            if (cardSettings.Length > 0) return;
            cardSettings = new CardSetting[TeamManager.MemberNum];
            dancerLevelTexts = new Text[cardSettings.Length];
            dancerActiveTexts = new Text[cardSettings.Length];
            dancerStylishTexts = new Text[cardSettings.Length];
            dancerElegantTexts = new Text[cardSettings.Length];
            for (int i = 0; i < cardSettings.Length; i++)
            {
                // Woken once its parts are set: the card joins its button in Awake.
                var dancer = new GameObject("dancer" + i);
                dancer.SetActive(false);
                dancer.transform.SetParent(leftField.transform, false);
                cardSettings[i] = Part<CardSetting>(dancer.transform, "cardSetting");
                typeof(CardSetting).GetField("cardImage", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cardSettings[i], Part<Image>(cardSettings[i].transform, "cardImage"));
                typeof(CardSetting).GetField("cardButton", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cardSettings[i], Part<Button>(cardSettings[i].transform, "cardButton"));
                dancerLevelTexts[i] = Part<Text>(dancer.transform, "levelText");
                dancerActiveTexts[i] = Part<Text>(dancer.transform, "activeText");
                dancerStylishTexts[i] = Part<Text>(dancer.transform, "stylishText");
                dancerElegantTexts[i] = Part<Text>(dancer.transform, "elegantText");
                dancer.SetActive(true);
            }
        }

        /// <summary>A part of a dancer's slot: a child carrying the component.</summary>
        private static T Part<T>(Transform parent, string name) where T : Component
        {
            var part = new GameObject(name);
            part.transform.SetParent(parent, false);
            return part.AddComponent<T>();
        }
    }
}
