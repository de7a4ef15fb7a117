// Stand-in for UnityEngine.UI.Text (the Unity engine is not available here): the string and font
// settings kept as values; the preferred size is estimated, since no glyphs are laid out.
using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private static readonly Regex RichTextTag = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private float m_LineSpacing = 1f;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_AlignByGeometry;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;

        protected Text() { }

        /// <summary>The string shown; null reads back as "".</summary>
        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
        public bool supportRichText { get { return m_RichText; } set { m_RichText = value; } }
        public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
        public bool alignByGeometry { get { return m_AlignByGeometry; } set { m_AlignByGeometry = value; } }
        public bool resizeTextForBestFit { get { return m_BestFit; } set { m_BestFit = value; } }
        public int resizeTextMinSize { get { return m_MinSize; } set { m_MinSize = value; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }

        public override Texture mainTexture { get { return null; } }

        /// <summary>The lines as shown: rich text tags removed when rich text is on.</summary>
        private string[] VisibleLines()
        {
            var shown = m_RichText ? RichTextTag.Replace(m_Text, string.Empty) : m_Text;
            return shown.Split('\n');
        }

        private float CharWidth { get { return m_FontSize * 0.5f; } }

        /// <summary>The width of the longest line, each character half the font size wide.</summary>
        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in VisibleLines()) longest = Math.Max(longest, line.TrimEnd('\r').Length);
                return longest * CharWidth;
            }
        }

        /// <summary>The height of the lines, each line wrapping at the rect's width, one font size times the line spacing each.</summary>
        public virtual float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0) return 0f;
                float width = rectTransform == null ? 0f : rectTransform.rect.width;
                int rows = 0;
                foreach (var line in VisibleLines())
                {
                    float lineWidth = line.TrimEnd('\r').Length * CharWidth;
                    rows += width > 0f ? Math.Max(1, (int)Math.Ceiling(lineWidth / width - 1e-4f)) : 1;
                }
                return rows * m_FontSize * m_LineSpacing;
            }
        }
    }
}
