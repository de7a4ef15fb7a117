using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.ActionValueRecovery
{
	/// <summary>
	/// One row showing a label and a value before and after a change, e.g. "stamina 20 → 70".
	/// </summary>
	public class ValueBeforeAfter : MonoBehaviour
	{
		[SerializeField]
		private Text label;

		[SerializeField]
		private Text beforeValue;

		[SerializeField]
		private Text afterValue;

		public void Set(string label, int before, int after)
		{
			this.label.text = label;
			beforeValue.text = before.ToString();
			afterValue.text = after.ToString();
		}
	}
}
