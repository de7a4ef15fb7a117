/*
 * Drives one killer trick trigger icon's Animator from battle state. Init picks a background
 * texture for the card attribute. Once the rhythm part has started and the object is active in the
 * hierarchy, it sets up two watchers, one on field attribute changes and one on battle state
 * changes. Each watcher sets both bools: match when the current field attribute equals this
 * icon's, and think during PlayerThinkOnTime, so either change refreshes both.
 */
using UnityEngine;
using UnityEngine.UI;
using ValdeNor.DanceBattle;
using ValdeNor.Card;
using CommonEnums;
using UniRx;
using UniRx.Triggers;

namespace ValdeNor.DanceBattle.KillerTrick
{
	/// <summary>
	/// キラートリックの開放
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class TriggerAnimController : MonoBehaviour
	{
		/// <summary>
		/// アニメーションの再生を行うデータ
		/// </summary>
		[SerializeField]
		private Animator animator = null;

		/// <summary>座標</summary>
		[SerializeField]
		private Position pos;

		/// <summary>背景画像表示用</summary>
		[SerializeField]
		private RawImage iconBackgroundImage = null;

		/// <summary>背景画像</summary>
		[SerializeField]
		private Texture[] backgroundSprites = new Texture[3];

		/// <summary>アニメコントローラパラメータ</summary>
		private string matchStateFlag = "AudienceTypeMatch";
		/// <summary>
		/// These names must match bool parameters in the Animator controller.
		/// </summary>
		private string thinkStateFlag = "PlayerThinkOnTime";

		/// <summary>属性</summary>
		private FieldAttribute attribute;


		public Animator Animator
		{
			get { return this.animator; }
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="attribute">属性タイプ</param>
		public void Init(CardAttribute attribute)
		{
			// The card attribute is converted by numeric value, so the match check compares that
			// raw value with CurrentAttribute.
			this.attribute = (FieldAttribute)attribute;

			// Attribute value 1 maps to element 0; the array holds three textures by default.
			this.iconBackgroundImage.texture = backgroundSprites[(int)attribute - 1];

			//ステートを観測
			this.UpdateAsObservable()
				.Where(_ => DanceBattleUtility.DanceBattle.IsStartRP.Value && this.gameObject.activeInHierarchy)
				.Take(1)
				.Subscribe(_ =>
				{
					// Take(1) above ensures these two watchers are created only once.
					this.ObserveEveryValueChanged(__ => DanceBattleUtility.DanceBattle.CurrentAttribute).Subscribe(_attr =>
					{
						// ステートごとにアニメーションを変える
						this.animator.SetBool(matchStateFlag, _attr == this.attribute);
                        this.animator.SetBool(thinkStateFlag, DanceBattleMain.CurrentState == DanceBattleState.PlayerThinkOnTime);
                    }).AddTo(gameObject);


					//ステートを観測
					this.ObserveEveryValueChanged(__ => DanceBattleMain.CurrentState).Subscribe(_state =>
					{
						// ステートごとにアニメーションを変える
						this.animator.SetBool(matchStateFlag, DanceBattleUtility.DanceBattle.CurrentAttribute == this.attribute);
						this.animator.SetBool(thinkStateFlag, _state == DanceBattleState.PlayerThinkOnTime);
					})
					.AddTo(gameObject);
				})
				.AddTo(gameObject);
		}

		/// <summary>
		/// アニメーションのステート名を取得する
		/// </summary>
		/// <param name="format">書式化する文章</param>
		/// <param name="pos">座標</param>
		/// <returns>書式化した文章</returns>
		private static string GetAnimStateName(string format, Position pos)
		{
			// Example: format "{0}_In" with Position.Left gives "L_In"; any position not listed
			// falls back to "C".
			var order = string.Empty;

			// 座標で文章を変える
			switch (pos)
			{
				case Position.Center:
					order = "C";
					break;
				case Position.Left:
					order = "L";
					break;
				case Position.Right:
					order = "R";
					break;
				default:
					order = "C";
					break;
			}

			return string.Format(format, order);
		}
	}
}
