/*
 * A Unity Toggle for tabs that carries an integer ID, writes one label string to all its label
 * texts, and re-raises its value changes through the actionOnToggle event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
	/// <summary>
	/// IDとラベルを持つタブ用のトグル
	/// </summary>
	public class ToggleContent : Toggle
	{
		/// <summary>トグルのID（タブの種類）</summary>
		[SerializeField] private int toggleID = 0;
		/// <summary>ラベル（ON・OFFそれぞれの表示）</summary>
		[SerializeField] private Text[] labelTexts = null;

		/// <summary>ON・OFFが切り替わった時に呼ばれる</summary>
		public event Action<bool> actionOnToggle;

		/// <summary>トグルのID</summary>
		public int ToggleID => toggleID;

		protected override void Awake()
		{
			base.Awake();
			onValueChanged.AddListener(isOn => actionOnToggle?.Invoke(isOn));
		}

		/// <summary>IDを設定する</summary>
		public void Set(int id)
		{
			toggleID = id;
		}

		/// <summary>ラベルの文字列を設定する</summary>
		public void Set(string label)
		{
			if (labelTexts == null) { return; }
			foreach (var text in labelTexts)
			{
				text.text = label;
			}
		}

		/// <summary>このトグルをONにする</summary>
		public void SetIsOn()
		{
			// If the toggle is already on, Unity's Toggle reports no change, so actionOnToggle is
			// not raised.
			isOn = true;
		}
	}
}
