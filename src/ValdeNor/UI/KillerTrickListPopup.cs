/*
 * Shows a character's killer tricks as a list of rows and reports which one the player picks.
 * Initialize makes one row per trick from a template and orders the rows by trick type. Tapping a
 * row or the close button plays the close animation. If bgp is set, a row tap then sends that
 * trick's ID and completes, while the close button only completes.
 */
using CRI.Adx2;
using Cysharp.Text;
using DG.Tweening;
using ValdeNor.Character;
using ValdeNor.Menu;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    public class KillerTrickListPopup : PopupBase
    {
        [SerializeField] Button closeButton = null;
        [SerializeField] Transform itemParent = null;
        [SerializeField] KillerTrickItem killerTrickItem = null;

        List<KillerTrickItem> itemList = new List<KillerTrickItem>();

        public KillerTrickListPopup()
        {

        }
        public KillerTrickListPopup Initialize(CharacterData data)
        {
            popAnim.Hide();
            var trickArray = data.KillerTrickArray;
            // The template is active only while cloning, so the copies start active; it is then
            // hidden so it never shows as a row.
            killerTrickItem.gameObject.SetActive(true);
            for (var i = 0; i < trickArray.Length; i++)
            {
                var item = Instantiate(killerTrickItem, itemParent);
                item.SetKillerTrickItem(trickArray[i], TapKillerTrick);
                itemList.Add(item);

            }
            killerTrickItem.gameObject.SetActive(false);

            SortContentList();
            return this;
        }
        void SortContentList()
		{
            // Subtracting the enum values as ints sorts rows by ascending trick type.
            itemList.Sort((a,b) => (int)a.KillerTrick.TrickType - (int)b.KillerTrick.TrickType);
            for (int i = 0; i < itemList.Count; i++)
            {
                // Sibling order follows the sorted list, so the on-screen layout matches it.
                itemList[i].transform.SetSiblingIndex(i);
            }
        }
        void TapKillerTrick(KillerTrick trick)
		{
            // The ID is sent only after the close animation finishes.
            popAnim.Close().Subscribe(_ =>
            {
                if(bgp != null)
                {
                    SoundManager.PlaySe("SE_SYS_MOTSU");
                    bgp.OnNext(trick.KillerTrickID);
                    bgp.OnCompleted();

                }
            }).AddTo(this);
        }
        void OnDestroy()
        {
            for (var i = 0; i < itemList.Count; i++)
            {
                Destroy(itemList[i].gameObject);
            }
            itemList.Clear();
            itemList = null;
        }
        /// <summary>The close button, as the scene joined it.</summary>
        protected override void InitializeUI()
        {
            closeButton.OnClickAsObservable().Subscribe(TapClose).AddTo(this);
        }
        void TapClose(Unit unit)
        {
            popAnim.Close().Subscribe(_ =>
            {
                if(bgp != null)
                {
                    // Completing without a value tells the listener that no trick was chosen.
                    bgp.OnCompleted();
                }
            }).AddTo(this);
        }
    }
}
