using UnityEngine;

namespace ValdeNor.ActorSystem.DanceModule
{
	/// <summary>
	/// Data asset that pairs the dance controller with the name of the slot its clips replace.
	/// </summary>
	public class ActorDanceContext : ScriptableObject
	{
		/// <summary>.
		/// Onボーンのクリップを上書きする用のコントローラ
		/// </summary>
		public RuntimeAnimatorController animationController;
		/// <summary>.
		/// 上書きに用いるクリップ名。
		/// </summary>
		public string overrideClipName;
	}
}
