/*
 * Keeps one scene-wide reference to the team anchor points, so other code can reach them through
 * Instance without searching the scene.
 */
using UnityEngine;

namespace ValdeNor.Cutscene
{
	/// <summary>
	/// フィールドに置かれたチームごとのアクター配置の基準点
	/// </summary>
	public class CutsceneActorLocator : MonoBehaviour
	{
		/// <summary>チーム番号順の基準点</summary>
		[SerializeField]
		private Transform[] locators = new Transform[0];

		/// <summary>シーン上の基準点(ないときはnull)</summary>
		public static CutsceneActorLocator Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			// Only the registered instance clears the reference, so destroying a second locator
			// leaves the current one in place.
			if (Instance == this) {
				Instance = null;
			}
		}

		/// <summary>指定チームの基準点を取得する</summary>
		/// <param name="index">チーム番号</param>
		/// <returns>基準点(範囲外ならnull)</returns>
		public Transform GetLocator(int index)
		{
			// Example: with three anchors, indexes 0 to 2 return a Transform, while -1 or 3 return
			// null.
			return 0 <= index && index < locators.Length ? locators[index] : null;
		}
	}
}
