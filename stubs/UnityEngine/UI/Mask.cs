// Stand-in for UnityEngine.UI.Mask (the Unity engine is not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
        [SerializeField] private bool m_ShowMaskGraphic = true;

        protected Mask() { }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public bool showMaskGraphic { get { return m_ShowMaskGraphic; } set { m_ShowMaskGraphic = value; } }
        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        /// <summary>
        /// Unlike Unity's Mask, this stub never clips children to the graphic.
        /// </summary>
        public virtual bool MaskEnabled() { return IsActive() && graphic != null; }
    }
}
