/*
 * Fills one tutorial page from a data record. The title goes to the base class's titleInfo. The
 * text block and the image are each shown only when they have content. The sprite reference is
 * dropped on destroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using VELBEVEX.Excel;

namespace ValdeNor.Common
{
	/// <summary> 遷移直後チュートリアル画面の部品一つを司るクラス </summary>
	public class FirstTransitContent : BaseRuleContent<FirstTransitData.Param>
	{
		[SerializeField]
		private Text description;
		[SerializeField]
		private Image image; // ページごとのイメージ表示

		public void Set(FirstTransitData.Param data)
		{
			titleInfo = data.Title;
			description.text = data.Ｄescription;
			description.transform.parent.gameObject.SetActive(!data.Ｄescription.IsNullOrEmpty());
			image.sprite = data.BodySprite;
			image.gameObject.SetActive(image.sprite != null);

			// Recomputed on every Set; a 1080-pixel-wide screen gives 540.
			fadeLength = Screen.width * 0.5f;
		}

		protected override void OnDestroy()
		{
			image.sprite = null;
			base.OnDestroy();
		}
	}
}
