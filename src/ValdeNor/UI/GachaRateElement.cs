/*
 * Fills one rate row. Each of the three texts is written only if it is assigned, and pickupType 2
 * or 3 recolors the name and rate texts with pickupColor or subPickupColor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class GachaRateElement : MonoBehaviour
    {
        [SerializeField]
        private Text rarityText = null;
        [SerializeField]
        private Text probabilityText = null;
        [SerializeField]
        private Text cardNameText = null;

        [SerializeField]
        private Color pickupColor = Color.red;
        [SerializeField]
        private Color subPickupColor = Color.blue;

        /// <summary>
        /// UI設定用
        /// </summary>
        /// <param name="rarity"></param>
        /// <param name="probability"></param>
        /// <param name="cardName"></param>
        public void Set(int rarity = 5, string probability = "", string cardName = "", int pickupType = 1)
        {
            if (rarityText != null)
            {
                rarityText.text = rarity.ToString();
            }

            if (probabilityText != null)
            {
                probabilityText.text = probability;
            }

            if (cardNameText != null)
            {
                cardNameText.text = cardName;
            }

            //1: 通常
            //2: PickUp
            //3: 副PickUp
            if (pickupType == 2)
            {
                // Colors are only set, never reset, so a type 1 row keeps the colors of the
                // template it was cloned from.
                cardNameText.color = pickupColor;
                probabilityText.color = pickupColor;
            }
            else if (pickupType == 3)
            {
                cardNameText.color = subPickupColor;
                probabilityText.color = subPickupColor;
            }
        }
    }
}
