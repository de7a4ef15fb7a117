/*
 * Adds a typed result stream to PopupBase. Open starts the animation, makes a new Subject<T>, then
 * calls the two subclass hooks before returning the stream.
 */
using System;
using UniRx;
using UnityEngine.Events;

namespace ValdeNor.UI
{
	/// <summary>タイトル中に用いる汎用性の高いポップアップ。</summary>
	public abstract class PopupBaseCustom<T> : PopupBase
	{
		/// <summary>
		/// 処理結果通知用の通知シーケンス
		/// </summary>
		protected Subject<T> result;

		/// <summary> 表示を開始 </summary>
		/// <param name="destroyOnClose">閉じたら削除するかどうか</param>
		/// <returns>操作結果の通知</returns>
		public virtual IObservable<T> Open(bool destroyOnClose = false)
		{
			// This Open hides PopupBase.Open, so a call through a PopupBase reference runs the
			// base version and never creates result.
			this.destroyOnClose = destroyOnClose;
			popAnim.Open();
			result = new Subject<T>();
			OnCustomInitialize();
			OnSetClickEvent();

			return result.AsObservable();
		}

		/// <summary>表示開始時の初期化（派生クラスで実装）</summary>
		protected virtual void OnCustomInitialize() { }

		/// <summary>ボタンイベントの登録（派生クラスで実装）</summary>
		protected virtual void OnSetClickEvent() { }
	}
}
