using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.ActionValueRecovery
{
	/// <summary>
	/// A before/after row that also shows an icon, such as the recovery item's.
	/// </summary>
	public class ValueBeforeAfterWithIcon : ValueBeforeAfter
	{
		[SerializeField]
		private Image icon;

		public void Set(Sprite icon, string label, int before, int after)
		{
			this.icon.sprite = icon;
			Set(label, before, after);
		}
	}
}
