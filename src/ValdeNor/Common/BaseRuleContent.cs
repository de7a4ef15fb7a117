using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ValdeNor.Common
{
		public abstract class BaseRuleContent : MonoBehaviour
		{
			public abstract void SetTitle();

			public abstract void FadeIn(bool isLeft);

			public abstract void FadeOut(bool isLeft);
		}

		/// <summary>
		/// Adds the shared fields for rule screens; subclasses set titleInfo before SetTitle is
		/// called.
		/// </summary>
		public abstract class BaseRuleContent<T> : BaseRuleContent
		{
				[SerializeField]
				private float duration = 0.3f;
			
				[SerializeField]
				private Text title;

				[SerializeField]
				private CanvasGroup canvasGroup;

				protected float fadeLength;
				protected string titleInfo = string.Empty;

				private RectTransform rectTransform;
				private Sequence sequence;

				public override void SetTitle()
				{
						// Shows an empty title until a subclass sets titleInfo.
						title.text = titleInfo;
				}

				/// <summary>
				/// Slides the page in from the side it comes from (isLeft: it moves leftward) while
				/// fading it in.
				/// </summary>
				public override void FadeIn(bool isLeft)
				{
						Fade(isLeft ? fadeLength : -fadeLength, 0f, 0f, 1f, true);
				}

				/// <summary>
				/// Slides the page out to the side it moves to while fading it out, then hides it.
				/// </summary>
				public override void FadeOut(bool isLeft)
				{
						Fade(0f, isLeft ? -fadeLength : fadeLength, 1f, 0f, false);
				}

				private void Fade(float fromX, float toX, float fromAlpha, float toAlpha, bool isActive)
				{
						if (rectTransform == null)
						{
								rectTransform = transform as RectTransform;
						}
						// A page turned again before its tween ends starts over from the new state.
						if (sequence != null)
						{
								sequence.Kill();
						}
						gameObject.SetActive(true);
						rectTransform.anchoredPosition = new Vector2(fromX, rectTransform.anchoredPosition.y);
						canvasGroup.alpha = fromAlpha;
						sequence = DOTween.Sequence()
								.Append(rectTransform.DOAnchorPosX(toX, duration))
								.Join(canvasGroup.DOFade(toAlpha, duration))
								.OnComplete(() => gameObject.SetActive(isActive));
				}

				protected virtual void OnDestroy()
				{
						// Only clears the reference; any tween that is running is not killed here.
						sequence = null;
				}
		}
}
