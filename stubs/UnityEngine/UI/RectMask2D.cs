// Stand-in for UnityEngine.UI.RectMask2D (the Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class RectMask2D : UIBehaviour
    {
        protected RectMask2D() { }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public Rect canvasRect { get { return rectTransform.rect; } }
    }
}
