/*
 * A serializable list of per-option on/off switches for auto mode. Each switch pairs an AutoOption
 * with a flag that callers may toggle, while the option itself stays fixed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ValdeNor.UI
{
	/// <summary>
	/// オートモード時の設定（項目ごとのON・OFF）。ダンスのセーブデータに保存する
	/// </summary>
	[Serializable]
	public class AutoModeConfig
	{
		/// <summary>
		/// 設定項目1つ分のON・OFF
		/// </summary>
		[Serializable]
		public class AutoSwitch
		{
			/// <summary>
			/// Serialized fields hold the state, so the switch is stored with the save data; the
			/// option has no setter after construction.
			/// </summary>
			[SerializeField] private AutoOption autoOption;
			[SerializeField] private bool flag;

			/// <summary>設定項目</summary>
			public AutoOption AutoOption => autoOption;

			/// <summary>ONかどうか</summary>
			public bool Flag { get { return flag; } set { flag = value; } }

			public AutoSwitch(AutoOption autoOption, bool flag)
			{
				this.autoOption = autoOption;
				this.flag = flag;
			}
		}

		/// <summary>項目ごとの設定（初期値はすべてON）</summary>
		[SerializeField]
		private List<AutoSwitch> switchList = new List<AutoSwitch>
		{
			new AutoSwitch(AutoOption.ShowUI, true),
			new AutoSwitch(AutoOption.UseKillerTrick, true),
			new AutoSwitch(AutoOption.ShowRival, true),
		};

		/// <summary>項目ごとの設定</summary>
		public List<AutoSwitch> SwitchList => switchList;
	}
}
