// Stand-in for UnityEngine.UI.ColorBlock (the Unity engine is not available here).
using System;

namespace UnityEngine.UI
{
    /// <summary>The tint a Selectable's target graphic takes in each state.</summary>
    [Serializable]
    public struct ColorBlock : IEquatable<ColorBlock>
    {
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_HighlightedColor;
        [SerializeField] private Color m_PressedColor;
        [SerializeField] private Color m_SelectedColor;
        [SerializeField] private Color m_DisabledColor;
        [SerializeField] private float m_ColorMultiplier;
        [SerializeField] private float m_FadeDuration;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
        public Color selectedColor { get { return m_SelectedColor; } set { m_SelectedColor = value; } }
        public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
        public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }
        public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    m_NormalColor = new Color(1f, 1f, 1f, 1f),
                    m_HighlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
                    m_PressedColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 1f),
                    m_SelectedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
                    m_DisabledColor = new Color(0.7843137f, 0.7843137f, 0.7843137f, 0.5f),
                    m_ColorMultiplier = 1f,
                    m_FadeDuration = 0.1f,
                };
            }
        }

        public bool Equals(ColorBlock other)
        {
            return normalColor == other.normalColor && highlightedColor == other.highlightedColor && pressedColor == other.pressedColor
                && selectedColor == other.selectedColor && disabledColor == other.disabledColor
                && colorMultiplier == other.colorMultiplier && fadeDuration == other.fadeDuration;
        }

        public override bool Equals(object obj) { return obj is ColorBlock other && Equals(other); }
        /// <summary>
        /// The hash mixes only the normal, pressed and disabled colours, unlike Unity, which uses
        /// the default struct hash; blocks that differ only in other fields share a hash here.
        /// </summary>
        public override int GetHashCode() { return normalColor.GetHashCode() ^ pressedColor.GetHashCode() ^ disabledColor.GetHashCode(); }
        public static bool operator ==(ColorBlock a, ColorBlock b) { return a.Equals(b); }
        public static bool operator !=(ColorBlock a, ColorBlock b) { return !a.Equals(b); }
    }
}
