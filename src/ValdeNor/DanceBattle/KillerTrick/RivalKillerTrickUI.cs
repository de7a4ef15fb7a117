/*
 * Plays the rival killer trick animation by scrubbing the Animator every frame instead of letting
 * it run. The normalized time comes from the battle's ElapsedTime since the last ChangeState, so
 * the clip follows that clock. Notification is spread over notificationTime seconds, and the other
 * states over their clip length. Init has to run before ChangeState, since it builds the state
 * hash table and starts the frame loop. Returning to Idle goes through OnIdle, which may wait for
 * the Out clip to end before hiding the animator object.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using CommonEnums;

namespace ValdeNor.DanceBattle.KillerTrick
{
	/// <summary>
	/// 対戦相手/キラートリック演出コントロールクラス
	/// </summary>
	public class RivalKillerTrickUI : MonoBehaviour
	{
		#region Declaration

		/// <summary>
		/// アニメーションの状態
		/// </summary>
		public enum State
		{
			/// <summary>何もしていない</summary>
			Idle = 0,
			/// <summary>対戦相手の表示</summary>
			Notification,
			/// <summary>入場</summary>
			In,
			/// <summary>退場</summary>
			Out
		}

		#endregion Declaration


		#region variable

		/// <summary>演出コントロールクラス</summary>
		[SerializeField]
		private Animator animator = null;

		/// <summary>
		/// The dancer images and name are set by SetDancers; the second sub image is shown only for
		/// a trio.
		/// </summary>
		[SerializeField]
		private Image mainDancer = null;
		[SerializeField]
		private Image subDancer1 = null;
		[SerializeField]
		private Image subDancer2 = null;
		[SerializeField]
		private Text killerTrickName = null;

		[SerializeField]
		private NumberSpriteController score = null;
		[SerializeField]
		private NumberSpriteController combo = null;

		/// <summary>
		/// Indexed by character ID value minus one, with element 0 as the fallback.
		/// </summary>
		[SerializeField]
		private Sprite[] sprites = new Sprite[1];

		/// <summary>
		/// The last state the frame loop has caught up with; while it differs from CurrentState,
		/// the loop skips frames.
		/// </summary>
		private State prevState = State.Idle;

		/// <summary>ステート遷移状態IDリスト</summary>
		private int[] stateHashs = null;

		/// <summary>開始時刻</summary>
		private float startTime = 0f;
		private float elapsedTime = 0f;
		/// <summary>
		/// Seconds over which Notification runs from 0 to 1 normalized time.
		/// </summary>
		private float notificationTime = 6; //キラトリ予約演出時間
        #endregion variable


        #region Property

        /// <summary>現在のアニメーション状態</summary>
        public State CurrentState
		{
			get;
			private set;
		}

		/// <summary>アニメーションの情報</summary>
		public AnimatorStateInfo StateInfo
		{
			get
			{
				return this.animator.GetCurrentAnimatorStateInfo(0);
			}
		}

		/// <summary>直前の演出がIdleか</summary>
		public bool IdleAction
		{
			get;
			private set;
		}

		#endregion Property


		#region MonoBehaviour

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			// ステート遷移名からハッシュ値を取得する
			var states = Enum.GetValues(typeof(State)).Cast<State>().ToArray();
			// Enum.GetValues returns the values sorted, so slot i holds the hash of the state
			// whose value is i; Animator state names must match the enum names for Play to find
			// them.
			this.stateHashs = new int[states.Length];
			for (var i = 0; i < states.Length; i++)
			{
				this.stateHashs[i] = Animator.StringToHash(states[i].ToString());
			}
			
			// 更新処理
			this.UpdateAsObservable().Where(_ => this.CurrentState == this.prevState).Subscribe(_ =>
			{
				this.elapsedTime = DanceBattleUtility.DanceBattle.ElapsedTime - this.startTime;

				// 何もしていない状態以外なら再生
				if (this.CurrentState != State.Idle)
				{
					var normalizedTime = 0f;
					var stateInfo = this.animator.GetCurrentAnimatorStateInfo(0);

					// A zero length guards the division. Otherwise, 3 seconds into Notification
					// gives 3 / 6 = 0.5, and 1 second into a 2-second clip also gives 0.5.
					if (stateInfo.length <= 0f)
					{
						normalizedTime = 0f;
					}
					else if(this.CurrentState == State.Notification)
					{
						normalizedTime = this.elapsedTime / notificationTime;
					}
					else
					{
						normalizedTime = this.elapsedTime / stateInfo.length;
					}

					 // An int-backed enum's GetHashCode returns its underlying value, so it
					 // indexes stateHashs directly.
					 this.animator.Play(this.stateHashs[this.CurrentState.GetHashCode()], 0, normalizedTime);
				}
			})
			.AddTo(gameObject);


			// Fires when the mismatch flag flips; copying CurrentState into prevState lets the
			// frame loop resume, measuring from the new startTime.
			this.ObserveEveryValueChanged(_ => !(this.CurrentState == this.prevState)).Subscribe(val =>
			{
				this.prevState = this.CurrentState;
			})
			.AddTo(gameObject);
		}

		/// <summary>
		/// Killer Trick UIのアニメーション状態を変更する
		/// </summary>
		/// <param name="state">変更先の状態</param>
		public void ChangeState(State state)
		{
			if (DanceBattleUtility.DanceBattle == null)
			{
				return;
			}

			if (state == State.Idle)
			{
				// IdleAction stays true until OnIdle actually reaches Idle; the trigger's booking
				// branch checks it to avoid requesting Idle again.
				this.IdleAction = true;
				this.OnIdle();
			}
			else
			{
				// startTime is taken from the battle clock so the frame loop measures from this
				// call; the animator object is reactivated in case an earlier Idle hid it.
				this.prevState = this.CurrentState;
				this.startTime = DanceBattleUtility.DanceBattle.ElapsedTime;
				this.elapsedTime = 0f;
				this.CurrentState = state;
				this.SetActive(true);
			}
		}

		/// <summary>
		/// 終了状態にする
		/// </summary>
		private void OnIdle()
		{
			// 「退場」処理終了から「何もしてない」状態へ移行する
			if (this.CurrentState == State.In || this.CurrentState == State.Out)
			{
				// Story battles after the tutorial jump the Out clip to its end and go Idle at
				// once.
				if (DanceBattleUtility.DanceBattle.FromStory && User.User.IsTutorialEnd) // ストーリーの場合はアニメーションをスキップ
				{
					this.animator.Play(this.stateHashs[State.Out.GetHashCode()], 0, 1f);
					this.CurrentState = State.Idle;
					this.SetActive(false);
					this.IdleAction = false;
				}
				else // ストーリー以外は通常通り
				{
					// Otherwise Idle is reached only once the animator reports the Out state at
					// normalized time 1 or more, and Take(1) ends this watcher after that.
					this.ObserveEveryValueChanged(_ => this.StateInfo).
						Where(info => info.normalizedTime >= 1f && info.shortNameHash == this.stateHashs[State.Out.GetHashCode()])
						.Take(1)
						.Subscribe(_ =>
						{
							this.CurrentState = State.Idle;
							this.SetActive(false);
							this.IdleAction = false;
						})
						.AddTo(gameObject);
				}
			}
			else
			{
				// From Idle or Notification there is no clip to wait for, so the UI hides
				// immediately.
				this.CurrentState = State.Idle;
				this.SetActive(false);
				this.IdleAction = false;
			}
		}

		#endregion MonoBehaviour


		#region Utility

		/// <summary>
		/// <see cref="GameObject.SetActive(bool)"/>の省略
		/// </summary>
		/// <param name="active">オブジェクト表示のON/OFF</param>
		public void SetActive(bool active)
		{
			if (this.animator != null)
			{
				// Only the animator's GameObject is toggled, not this component's.
				this.animator.gameObject.SetActive(active);
			}
		}


		///<summary>
		/// ダンサーの画像とキラトリ名を更新する
		/// </summary>
		public void SetDancers(int killerTrickID, CharacterID main, CharacterID sub1, CharacterID sub2, bool isTrio)
		{
			// The name comes from KillerTrickMaster's rival trick.
			killerTrickName.text = KillerTrickMaster.GetRivalKillerTrick().Data.KillerTrick.KillerTrickName;

			// Example: character ID value 3 uses sprites[2], and a value past the array's end uses
			// sprites[0].
			mainDancer.sprite	= (main.GetHashCode() - 1) < sprites.Length ? sprites[main.GetHashCode() - 1] : sprites[0];
			subDancer1.sprite   = (sub1.GetHashCode() - 1) < sprites.Length ? sprites[sub1.GetHashCode() - 1] : sprites[0];

			subDancer2.gameObject.SetActive(isTrio);
			if (isTrio)
			{
				subDancer2.sprite = (sub2.GetHashCode() - 1) < sprites.Length ? sprites[sub2.GetHashCode() - 1] : sprites[0];
			}
		}
	   
		#endregion Utility
	}
}
