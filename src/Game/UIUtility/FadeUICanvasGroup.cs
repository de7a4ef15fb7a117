/*
 * Fades by setting the alpha of one CanvasGroup instead of recoloring every child Graphic.
 */
using UnityEngine;

namespace Game.UIUtility
{
    /// <summary>
    /// CanvasGroupのアルファでフェードする
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class FadeUICanvasGroup : FadeUI
    {
        protected override void SetAlpha(float alpha)
        {
            // RequireComponent makes sure a CanvasGroup is on the object; the lookup runs on every
            // frame of a fade.
            GetComponent<CanvasGroup>().alpha = alpha;
        }
    }
}
