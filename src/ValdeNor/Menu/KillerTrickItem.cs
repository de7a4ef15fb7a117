/*
 * A row for one killer trick in a menu list. SetKillerTrickItem stores the trick and an optional
 * tap callback, fills in the name, shows the icon for the trick's type and starts the row in its
 * not-active look. Awake subscribes to the button once, and each click passes through OnTapButton
 * and OnClick to the stored callback with the stored trick. SetActiveImage switches the
 * background, the button's target graphic and the text color together.
 */
using ValdeNor.Character;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{
    public class KillerTrickItem : MonoBehaviour
    {
        [SerializeField]
        private Button killerTrickItemButton;
        [SerializeField]
        private Text killerTrickName;
        [SerializeField]
        private UnityEngine.GameObject[] icons;

        [SerializeField]
        private Image activeImage;
        [SerializeField]
        private Image notActiveImage;

        [SerializeField]
        private Color activeTextColor = Color.black;
        [SerializeField]
        private Color notActiveTextColor = Color.white;

        private KillerTrick killerTrick;
        private Action<KillerTrick> tapAction;

        public KillerTrick KillerTrick => killerTrick;

        /// <summary>The button, as the prefab joined it.</summary>
        private void Awake()
        {
            killerTrickItemButton.OnClickAsObservable().Subscribe(OnTapButton).AddTo(this);
        }

        public void SetKillerTrickItem(KillerTrick trick, Action<KillerTrick> tapAction = null)
        {
            killerTrick = trick;
            this.tapAction = tapAction;
            // Without a callback the Button component is disabled, so the row is shown but ignores
            // clicks.
            killerTrickItemButton.enabled = tapAction != null;

            killerTrickName.text = killerTrick.KillerTrickName;
            ShowIcon();

            SetActiveImage(false);
        }

        public void ShowIcon()
        {
            // Icon index is matched to the enum's integer value: a TrickType of 2 turns on
            // icons[2] and turns every other icon off, and a value past the array's end leaves all
            // icons off.
            for (int i = 0; i < icons.Length; i++)
                icons[i].SetActive((int)killerTrick.TrickType == i);
        }

        public void SetActiveImage(bool isActive)
        {
            activeImage.gameObject.SetActive(isActive);
            notActiveImage.gameObject.SetActive(!isActive);

            // The button's color transitions go to whichever image is currently visible.
            killerTrickItemButton.targetGraphic = isActive ? (Graphic)activeImage : notActiveImage;
            killerTrickName.color = (isActive ? activeTextColor : notActiveTextColor);
        }

        private void OnClick()
        {
            if (tapAction != null)
                tapAction.Invoke(killerTrick);
        }

        /// <summary>
        /// Drops the trick and callback references when the row is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            killerTrick = null;
            tapAction = null;
        }

        private void OnTapButton(Unit _)
        {
            OnClick();
        }
    }
}
