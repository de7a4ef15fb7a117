/*
 * Drives one note's sprite visuals. Init records the starting color and scale, the setters then
 * change position, scale, alpha and sprite, and Reset restores the recorded values and hides the
 * object, so Init must run before Reset or SetCorrectDefaultScale.
 */
using UnityEngine;
using ValdeNor.Common;

namespace ValdeNor.DanceBattle.Note
{
    public class NoteDisplayController : BaseNoteDisplay
    {
        [SerializeField]
        private SpriteRenderer spriteRenderer;
        [SerializeField]
        private Sprite[] noteSprites;
        [SerializeField]
        private Sprite[] evaluateSprites;
        private Color defaultColor;
        /// <summary>
        /// Captured by Init; until then it is zero.
        /// </summary>
        private Vector3 defaultScale;

        public Vector3 Position { get { return this.transform.position; } }

        public void SetPosition(Vector3 pos)
        {
            transform.localPosition = pos;
        }

        public void SetScale(Vector3 scale)
        {
            transform.localScale = scale;
        }

        public void SetCorrectDefaultScale(float scaleRate)
        {
            // Scales from the size captured by Init, ignoring any SetScale since; a default of
            // (2,2,2) with rate 0.5 gives (1,1,1).
            transform.localScale = defaultScale * scaleRate;
        }

        public void SetSprite(EvaluateType evaluateType)
        {
            // An enum's hash code is its underlying value, so value 1 selects the first evaluate
            // sprite.
            spriteRenderer.sprite = evaluateSprites[evaluateType.GetHashCode() - 1];
        }
        
        public void SetSprite(int spriteIndex)
        {
            spriteRenderer.sprite = noteSprites[spriteIndex];
        }

        public void SetNoteAlpha(float alpha)
        {
            // Keeps the current RGB so that only transparency changes.
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
        }

        public void Init()
        {
            // The prefab held a sprite a note type and one a judgement; blank where none were set.
            if (noteSprites.Length == 0) noteSprites = new Sprite[System.Enum.GetValues(typeof(NoteType)).Length];
            if (evaluateSprites.Length == 0) evaluateSprites = new Sprite[System.Enum.GetValues(typeof(EvaluateType)).Length];
            defaultColor = spriteRenderer.color;
            defaultScale = this.transform.localScale;
        }
        
        public void Reset()
        {
            spriteRenderer.color = defaultColor;
            this.transform.localScale = defaultScale;
            // The object is deactivated, not destroyed, so it stays in the scene.
            this.gameObject.SetActive(false);
        }
    }
}
