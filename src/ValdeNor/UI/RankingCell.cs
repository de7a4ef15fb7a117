/*
 * Shows one ranking row: rank, player name, points with a Pt suffix, coach rank and a title image.
 * The title sprite comes from the popup's titleIconDictionary or, on a miss, from AssetLoader, and
 * is cached in that dictionary after loading.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using VELBEVEX.AssetBundle;
using UniRx;

namespace ValdeNor.UI
{
    public class RankingCell : MonoBehaviour
    {
        [SerializeField]
        private Image rankImage = default;
        [SerializeField]
        private Text rankText = default;
        [SerializeField]
        private Image titleImage = default;
        [SerializeField]
        private Text nameText = default;
        [SerializeField]
        private Text eventPointText = default;
        [SerializeField]
        private Text coachRankText = default;

        private EventRankingPopup popup;
       
        /// <summary>
        /// Sets the image to white whenever a sprite is assigned. endAction runs on a cache hit or
        /// a loaded Sprite, but not when the load yields null or something that is not a Sprite.
        /// </summary>
        private void LoadTitleImage(int titleId ,Action endAction = null)
        {
            if (popup.titleIconDictionary.ContainsKey(titleId))
            {
                titleImage.color = Color.white;
                titleImage.sprite = popup.titleIconDictionary[titleId];
                if (endAction != null)
                {
                    endAction();
                }
            }
            else
            {
                // The error callback answers each failure with ignore, and AddTo ends the
                // subscription when this cell is destroyed.
                AssetLoader.LoadAsObservable<Sprite>(AssetPath.TitleImage(titleId), true, (ex, retry, critical, ignore) => {
                    ignore();
                }).Subscribe(data => {
                    if(data != null) {
                        var texture = data as Sprite;
                        if (texture != null)
                        {
                            titleImage.color = Color.white;
                            titleImage.sprite = texture;
                            if (!popup.titleIconDictionary.ContainsKey(titleId))
                            {
                                popup.titleIconDictionary.Add(titleId, texture);
                            }
                            if (endAction != null)
                            {
                                endAction();
                            }
                        }
                    }
                }).AddTo(this);
            }
        }
        public void Initialize(EventRankingPopup popup, EventRankingPopup.RankingData data, Action endAction = null)
        {
            // popup is stored first because LoadTitleImage reads its dictionary.
            this.popup = popup;
            rankText.text = data.Rank.ToString();
            nameText.text = data.PlayerName;
            eventPointText.text = string.Format("{0} Pt", data.EventPoint.ToString());
            coachRankText.text = data.CoachRank.ToString();
            LoadTitleImage(data.TitleId, endAction);
        }
    }
}
