/*
 * Holds the popup's item-name label and its two before/after displays, and exposes the displays so
 * the popup can fill them; ItemHide hides two extra objects.
 */
using ValdeNor.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.ActionValueRecovery
{
	public class RecoveryPopupBody : MonoBehaviour
	{
		[SerializeField]
		private Text recoveryItemName;

		[SerializeField]
		private GameObject item1;

		[SerializeField]
		private GameObject item2;

		[SerializeField]
		private ValueBeforeAfterWithIcon recoveryItem;

		[SerializeField]
		private ValueBeforeAfter actionValue;

		public ValueBeforeAfterWithIcon RecoveryItemUI => recoveryItem;

		public ValueBeforeAfter ActionValueUI => actionValue;

		public void Set(string recoveryItemName)
		{
			this.recoveryItemName.text = recoveryItemName;
		}

		/// <summary>
		/// Deactivates item1 and item2 together; this class has no member that turns them back on.
		/// </summary>
		public void ItemHide()
		{
			item1.gameObject.SetActive(false);
			item2.gameObject.SetActive(false);
		}
	}
}
