/*
 * Wraps a content popup inside a PopupAnimator. Set clones a prefab under it, and SetInstance
 * moves an existing object there. Both give the popup the animator and this wrapper as root, so
 * closing with destroy removes the whole wrapper.
 */
namespace ValdeNor.UI
{
	using UnityEngine;

	/// <summary>
	/// ポップアップ表示のアニメーションをカスタム可能なクラス
	/// </summary>
	public class PopupAnimatorCustom : MonoBehaviour
	{
		/// <summary> ポップアップの表示アニメーション </summary>
		[SerializeField] private PopupAnimator popupAnim;

		public PopupBase Popup { get; private set; }

		/// <summary>ユーザーが作ったUniRxを返すカスタムポップアップをここで制御する</summary>
		public void Set<T>(T popup) where T : PopupBase
		{
			Popup = Object.Instantiate(popup, popupAnim.transform);
			Popup.SetPopUpAnim(popupAnim);
			Popup.SetRoot(transform);
		}

		/// <summary>ユーザーが生成したインスタンスをセットできるポップアップをここで制御する</summary>
		public void SetInstance(PopupBase popupInstance)
		{
			this.Popup = popupInstance;

			// Passing false keeps the local layout values instead of preserving the world
			// position.
			popupInstance.transform.SetParent(popupAnim.transform, false);

			Popup.SetPopUpAnim(popupAnim);
			Popup.SetRoot(transform);
		}

		public int GetCanvasSortingOrder() { return popupAnim.GetCanvasSortingOrder(); }
		public void SetCanvasSortingOrder(int order) { popupAnim.SetCanvasSortingOrder(order); }
	}
}
