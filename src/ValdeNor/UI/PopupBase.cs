using System;
using UniRx;
using UniRx.Triggers;
using Unit = UniRx.Unit;
using UnityEngine;

namespace ValdeNor.UI
{
	public abstract class PopupBase : MonoBehaviour
	{
		protected PopupAnimator popAnim;

		/// <summary>
		/// 処理結果通知用の通知シーケンス
		/// </summary>
		protected Subject<int> bgp;

		protected Transform root;
		protected bool destroyOnClose;

		/// <summary> 表示状態が遷移中か </summary>
		public bool IsPlaying { get { return popAnim.IsPlaying; } }

		/// <summary> ポップアップ表示のイベント通知インスタンス</summary>
		public IObservable<Unit> OnOpen { get { return popAnim.OnOpen; } }

		/// <summary> ポップアップ終了のイベント通知インスタンス </summary>
		public IObservable<Unit> OnClose { get { return popAnim.OnClose; } }
		
		/// <summary>表示用のアニメーションの設定</summary>
		public void SetPopUpAnim(PopupAnimator anim)
		{
			popAnim = anim;
		}

		/// <summary>表示する場所の変更</summary>
		public void SetRoot(Transform root)
		{
			this.root = root;
		}

		/// <summary> 表示を開始 </summary>
		/// <param name="destroyOnClose"> 閉じたときに削除する </param>
		/// <returns> 操作結果を通知 </returns>
		public virtual IObservable<int> Open(bool destroyOnClose = false)
		{
			// Open must be called before Close, because Close reads this flag. SetPopUpAnim and
			// SetRoot must already have been called.
			this.destroyOnClose = destroyOnClose;
			popAnim.Open();
			// Each Open makes a new subject, so a subscriber from an earlier Open receives nothing
			// from a later one.
			bgp = new Subject<int>();


			return OnStart();
		}

		/// <summary> 表示開始時の処理（UIの初期化） </summary>
		/// <returns> 操作結果を通知 </returns>
		public virtual IObservable<int> OnStart()
		{
			InitializeUI();
			return bgp.AsObservable();
		}

		/// <summary> ボタンなどUIの初期化（派生クラスで実装） </summary>
		protected virtual void InitializeUI() { }

		/// <summary> 端末の戻るキーで閉じる入力イベントを登録（結果は送らずに完了） </summary>
		protected void AddInputEvent()
		{
			this.UpdateAsObservable()
				.Where(_ => Input.GetKeyUp(KeyCode.Escape) && !IsPlaying)
				.First()
				.SelectMany(_ => popAnim.Close())
				.Subscribe(_ => { if (bgp != null) { bgp.OnCompleted(); } })
				.AddTo(this);
		}

		/// <summary>
		/// ポップアップ非表示化指示
		/// </summary>
		public virtual IObservable<Unit> Close()
		{
			// The destroy runs inside Do, so it happens only if the caller subscribes to the
			// returned observable.
			return popAnim.Close().Do(_ =>
			{
				// フラグ判定
				if (destroyOnClose) { Destroy(root.gameObject); }
			});
		}
		
		/// <summary>
		/// 初期化関数
		/// </summary>
		/// <param name="callback">初期化用のコールバック関数</param>
		public virtual void Init(System.Action callback)
		{
			callback?.Invoke();
		}
	}
}
