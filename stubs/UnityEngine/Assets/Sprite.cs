// Stand-in for UnityEngine.Sprite (the Unity engine is not available here): a rectangle of a
// texture, no pixels.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit = 100f;

        /// <summary>A blank placeholder sprite, as Resources or a scene would give for art: 100 by 100 pixels.</summary>
        private Sprite()
        {
            m_Rect = new Rect(0f, 0f, 100f, 100f);
            m_Pivot = new Vector2(50f, 50f);
        }

        public Rect rect { get { return m_Rect; } }

        /// <summary>The texture the sprite is cut from (a blank one of the rect's size for a placeholder).</summary>
        public Texture2D texture
        {
            get { return m_Texture ?? (m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height)); }
        }

        /// <summary>The pivot in pixels from the rect's bottom left.</summary>
        public Vector2 pivot { get { return m_Pivot; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        /// <summary>A sprite of the texture's rect; the pivot is given from 0 to 1 across the rect.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) return null;
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit,
            };
        }
    }
}
