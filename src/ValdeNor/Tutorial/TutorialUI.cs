/*
 * A tutorial-targetable UI element registers itself with the TutorialManager singleton under its
 * GameObject name when it wakes. At that moment it captures its parent, sibling index, local
 * position, size and world rotation. Back restores all of these after the element has been
 * reparented elsewhere. Destruction unregisters the same name.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Require;

#pragma warning disable 0649

namespace ValdeNor.Tutorial
{
    public class TutorialUI : MonoBehaviour
    {
        public string id;
        public Transform originalParent;
        public Vector3 originalLocalPosition;
        public Vector2 originalSizeDelta;
        public Vector3 originalEulerAngles;
        public Transform cursorParent;
        public int siblingIndex;
        public Button button;

        private void Awake()
        {
            // The registry key is the GameObject name at Awake, so two elements with the same name
            // share one key, and OnDestroy unregisters by that key.
            id = name;
            originalParent = transform.parent;
            var rectTransform = GetComponent<RectTransform>();
            originalLocalPosition = rectTransform.localPosition;
            originalSizeDelta = rectTransform.sizeDelta;
            // eulerAngles is world-space rotation, so Back restores the world rotation even under
            // a rotated parent.
            originalEulerAngles = rectTransform.eulerAngles;
            siblingIndex = transform.GetSiblingIndex();
            button = GetComponentInChildren<Button>();
            DontDestroy<TutorialManager>.Instance.Register(id, this);
        }

        private void OnDestroy()
        {
            DontDestroy<TutorialManager>.Instance.Unregister(id);
        }

        public void Back()
        {
            // Parent is restored before the sibling index because the index only has meaning
            // within that parent. SetParent keeps world position by default, so localPosition is
            // overwritten below.
            transform.SetParent(originalParent);
            transform.SetSiblingIndex(siblingIndex);
            var rectTransform = GetComponent<RectTransform>();
            rectTransform.localPosition = originalLocalPosition;
            rectTransform.sizeDelta = originalSizeDelta;
            rectTransform.eulerAngles = originalEulerAngles;
        }
    }
}
