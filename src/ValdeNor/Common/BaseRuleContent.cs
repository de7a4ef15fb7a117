using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ValdeNor.Note.Common;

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

				protected virtual void OnDestroy()
				{
						// Only clears the reference; any tween that is running is not killed here.
						sequence = null;
				}
		}
}
