/*
 * Plays the post-errand soul-link sequence for up to two character pairs and commits the new
 * values to CharacterManager. Initialize must run first. It reads each pair's current level and
 * exp, queues level-up entries and builds exp tables. Only then does it write the after-values to
 * CharacterManager, so the before-values survive in currentLVs, expArray and soulLinkDatas.
 * InitializeUI starts SoulLinkAnim, which animates the gauges, shows level-up popups one at a
 * time, opens rewards and grants killer tricks before setting isSoulLinkEnd. The screen button
 * first skips the gauges and, once isSoulLinkEnd is set, closes the popup with result 1.
 */
namespace ValdeNor.UI
{
	using CRI.Adx2;
	using Game.Require;
	using VELBEVEX.Network;
	using ValdeNor.Character;
	using ValdeNor.Menu;
	using ValdeNor.SoulLink;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;
	using UniRx;
	using UniRx.Triggers;

	/// <summary>
	/// おつかいイベント・絆演出
	/// </summary>
	public class ErrandSoulLinkPopup : PopupBase
	{
		#region SerializeField

		/// <summary>
		/// スクリーンボタン
		/// </summary>
		[SerializeField]
		Button screenButton = null;
		/// <summary>
		/// 絆Lvテキスト
		/// </summary>
		[SerializeField]
		Text totalLVText = null;
		/// <summary>
		/// 絆設定
		/// </summary>
		[SerializeField]
		SoulLinkSetting[] soulLinkSettings=new SoulLinkSetting[2];
		/// <summary>
		/// 絆Lv上昇演出
		/// </summary>
		[SerializeField]
		private ResultPopup resultPopup = null;

		#endregion

		/// <summary>
		/// 絆演出終了フラグ
		/// </summary>
		private bool isSoulLinkEnd = false;
		/// <summary>
		/// キャラ絆経験値テーブル
		/// </summary>
		private List<SoulLinkTable[]> tableList = new List<SoulLinkTable[]>();
		/// <summary>
		/// 絆演出データ
		/// </summary>
		private SoulLinkData[] soulLinkDatas = null;
		/// <summary>
		/// テーブル
		/// </summary>
		private SoulLinkTable[] tables = null;
		/// <summary>
		/// 報酬データ
		/// </summary>
		private RewardData[] rewardDatas;
		/// <summary>
		/// 絆Lvアップリスト
		/// </summary>
		private List<SoulLinkLevelUpData> soulLinkLevelUpList = new List<SoulLinkLevelUpData>();
		/// <summary>
		/// 会話データ
		/// </summary>
		private VELBEVEX.Network.ErrandInfo.ResponseBody.BasicData.ErrandResultData data = null;
		/// <summary>
		/// 絆LV
		/// </summary>
		private int[] currentLVs = new int[2];
		/// <summary>
		/// 絆経験値
		/// </summary>
		private int[] expArray = new int[2];


		/// <summary>
		/// 絆演出
		/// </summary>
		/// <returns></returns>
		IEnumerator SoulLinkAnim()
		{
			// Sound and gauges start only after the popup's open animation has stopped playing.
			yield return new WaitWhile(() => popAnim.IsPlaying);
			SoundManager.PlaySe("SE_SYS_TOUBAN_SOUL_UP");
			// Only this second sound's handle is kept, so it is cut off once every gauge animation
			// has ended, including after a skip.
			var playInfo = SoundManager.PlaySe("SE_SYS_STATUS_UP_HEART");
			SoulLinkExpProduction();
			// Polled every frame; it returns only when IsSoulLinkExpAnimEnd sees every configured
			// setting finished.
			yield return new WaitWhile(() => IsSoulLinkExpAnimEnd() == false);
			SoundManager.Stop(playInfo);


			#region 絆Lv上昇演出
			if (this.soulLinkLevelUpList.Count > 0)
			{
				for (int i = 0; i < soulLinkLevelUpList.Count; i++)
				{
					// Each level-up popup is awaited before the next one opens, so entries appear
					// in SoulLinkResultList order.
					yield return this.ShowSoulLinkLvUpPopup(soulLinkLevelUpList[i]);
				}
			}
			#endregion

			#region 報酬獲得
			// All soul-link rewards go into one reward popup; the coroutine does not wait for it
			// and moves straight on to killer tricks and the end flag.
			if (data.SoulLinkRewardList.Length > 0)
			{
				rewardDatas = new RewardData[data.SoulLinkRewardList.Length];
				for (int i = 0; i < data.SoulLinkRewardList.Length; i++)
				{
					rewardDatas[i] = new RewardData(data.SoulLinkRewardList[i]);
				}
				DontDestroy<PopupManager>.Instance.OpenRewardPopup(rewardDatas);
			}

			if (data.KillerTrickResultList.Length > 0)
			{
				for (int i = 0; i < data.KillerTrickResultList.Length; i++)
				{
					CharacterManager.Instance.AddKillerTrick(data.KillerTrickResultList[i].GetKillerTrick, (CommonEnums.CharacterID)data.KillerTrickResultList[i].CharacterId);
				}
			}
			#endregion

			// Until this is set, screen presses after the gauges finish do nothing; see
			// OnSoulLinkAnimSkip.
			this.isSoulLinkEnd = true;
		}

		/// <summary>
		/// 絆演出
		/// </summary>
		private void SoulLinkExpProduction()
		{
			// Result i always drives soulLinkSettings[i], starting from the pre-result level and
			// exp captured in SetSoulLinkStatus and stepping through tableList[i] toward the
			// after-values.
			for (int i = 0; i < data.SoulLinkResultList.Length; i++)
			{
				soulLinkSettings[i].OnSoulLinkAnim(data.SoulLinkResultList[i].TargetSoulLinkInfo.TargetId,
					this.currentLVs[i],
					data.SoulLinkResultList[i].TargetSoulLinkInfo.AfterSoulLinkLevel,
					this.expArray[i],
					data.SoulLinkResultList[i].TargetSoulLinkInfo.AfterSoulLinkExp,
					this.tableList[i]);
			}
		}

		/// <summary>
		/// 絆ステータス更新
		/// </summary>
		private void SoulLinkStatusUpdate()
		{
			for (int i = 0; i < data.SoulLinkResultList.Length; i++)
			{
				// Every entry is stored with the need-exp of the last row of the table built for
				// entry i.
				SoulLinkData sd = new SoulLinkData((CommonEnums.CharacterID)data.SoulLinkResultList[i].TargetSoulLinkInfo.TargetId,
					data.SoulLinkResultList[i].TargetSoulLinkInfo.AfterSoulLinkLevel,
					data.SoulLinkResultList[i].TargetSoulLinkInfo.AfterSoulLinkExp,
					this.tableList[i][this.tableList[i].Length - 1].NeedExp);

				// This runs inside Initialize, before any animation, so CharacterManager already
				// holds the after-values while the popup still shows the climb.
				CharacterManager.Instance.SetSoulLinkData((CommonEnums.CharacterID)data.SoulLinkResultList[i].CharacterId, sd);
			}
		}
		/// <summary>
		/// 絆演出終了判定
		/// </summary>
		/// <returns></returns>
		private bool IsSoulLinkExpAnimEnd()
		{
			// One unfinished gauge is enough to return false and keep the wait and the skip branch
			// active.
			for (int i = 0; i < this.soulLinkSettings.Length; i++)
			{
				if (this.soulLinkSettings[i].IsSoulLinkEXPAnimEnd() == false)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 絆Lvアップ演出表示
		/// </summary>
		/// <param name="levelUpData">絆Lvアップ演出データ</param>
		/// <returns>Waitコルーチン</returns>
		private IEnumerator ShowSoulLinkLvUpPopup(SoulLinkLevelUpData levelUpData)
		{
			var isPopupEnd = false;
			// A fresh dialog is built from the resultPopup prefab for each level-up. It is
			// destroyed when its Open stream completes, and that completion also releases the wait
			// below.
			var custom = DontDestroy<PopupManager>.Instance.CreateCustomDialog(this.resultPopup);
			var popup = (ResultPopup)custom.Popup;
			popup.Initialize(levelUpData).
				Open(false).
				Subscribe(x => { }, () => {
					isPopupEnd = true;
					GameObject.Destroy(custom.gameObject);
				}).
				AddTo(this);
			yield return new WaitWhile(() => isPopupEnd == false);
		}
		/// <summary>
		/// 絆ステータスを設定
		/// </summary>
		/// <param name="data">会話データ</param>
		private void SetSoulLinkStatus(VELBEVEX.Network.ErrandInfo.ResponseBody.BasicData.ErrandResultData data)
		{
			soulLinkDatas = new SoulLinkData[data.SoulLinkResultList.Length];
			for (int i = 0; i < data.SoulLinkResultList.Length; i++)
			{
				soulLinkDatas[i] = CharacterManager.Instance.GetSoulLink((CommonEnums.CharacterID)data.SoulLinkResultList[i].CharacterId,
					(CommonEnums.CharacterID)data.SoulLinkResultList[i].TargetSoulLinkInfo.TargetId);
				// SetCharacterSoulLink takes an array of targets; here it always receives a
				// one-element array holding the pre-result values.
				SoulLinkTargetCharacter[] ss = new SoulLinkTargetCharacter[1] { new SoulLinkTargetCharacter(soulLinkDatas[i].CurrentExp,
					soulLinkDatas[i].NeedExp,
					data.SoulLinkResultList[i].TargetSoulLinkInfo.TargetId,
					soulLinkDatas[i].Level) };
				soulLinkSettings[i].SetCharacterSoulLink(data.SoulLinkResultList[i].CharacterId, ss);
				// These before-values seed the gauge start, and TotalLevel sums currentLVs. Both
				// arrays hold two slots, so result entries must stay below index two.
				currentLVs[i] = soulLinkDatas[i].Level;
				expArray[i] = soulLinkDatas[i].CurrentExp;
				//絆Lvアップ演出
				if (soulLinkDatas[i].Level < data.SoulLinkResultList[i].TargetSoulLinkInfo.AfterSoulLinkLevel)
				{
					// Each pair whose level rose yields one entry, however many levels it gained.
					// For example, before 2 and after 4 gives a single 2→4 popup, while an equal
					// or lower after-level gives none.
					SoulLinkLevelUpData levelUpData = new SoulLinkLevelUpData()
					{
						MyCharaID = data.SoulLinkResultList[i].CharacterId,
						TargetCharaID = data.SoulLinkResultList[i].TargetSoulLinkInfo.TargetId,
						BeforeLevel = soulLinkDatas[i].Level,
						AfterLevel = data.SoulLinkResultList[i].TargetSoulLinkInfo.AfterSoulLinkLevel,
					};
					soulLinkLevelUpList.Add(levelUpData);
				}
			}
		}
		/// <summary>
		/// 経験値テーブル作成
		/// </summary>
		private void CreateExpTable()
		{
			for (int i = 0; i < data.SoulLinkResultList.Length; i++)
			{
				if (data.SoulLinkResultList[i].TargetSoulLinkInfo.SoulLinkTableList != null 
					&& data.SoulLinkResultList[i].TargetSoulLinkInfo.SoulLinkTableList.Length>0)
				{
					tables = new SoulLinkTable[data.SoulLinkResultList[i].TargetSoulLinkInfo.SoulLinkTableList.Length];
					for (int j = 0; j < data.SoulLinkResultList[i].TargetSoulLinkInfo.SoulLinkTableList.Length; j++)
					{
						tables[j] = new SoulLinkTable(
							data.SoulLinkResultList[i].TargetSoulLinkInfo.SoulLinkTableList[j].SoulLinkLevel,
							data.SoulLinkResultList[i].TargetSoulLinkInfo.SoulLinkTableList[j].NeedExp);
					}
				}
				else
				{
					// Without a server table, a one-row table is built from the pre-result level
					// and need-exp, e.g. Level 4 with NeedExp 120 gives {(4,120)}. This is why
					// SetSoulLinkStatus must fill soulLinkDatas first.
					tables = new SoulLinkTable[1];
					tables[0] = new SoulLinkTable(soulLinkDatas[i].Level, soulLinkDatas[i].NeedExp);
				}
				// tableList starts empty and is appended in result order, so tableList[i] matches
				// SoulLinkResultList[i]. Each pass allocates a new array, so entries never share
				// one.
				tableList.Add(tables);
			}
		}
		/// <summary>
		/// Lv更新の監視
		/// </summary>
		private void LvUpMonitoring()
		{
			for (int i = 0; i < soulLinkSettings.Length; i++)
			{
				// The copy gives each subscription its own index; the for variable is shared
				// across iterations and would otherwise be read at its final value.
				int num = i;
				// Polled every frame, so level changes driven by the gauges keep currentLVs and
				// the total text in step during the animation.
				this.ObserveEveryValueChanged(_ => soulLinkSettings[num].CharaLevel)
					.Subscribe(Lv =>
					{
						this.currentLVs[num] = Lv;
						this.totalLVText.text = this.TotalLevel().ToString();
					})
					.AddTo(this);
			}
		}
		/// <summary>
		/// 現在の絆Lv
		/// </summary>
		/// <returns>Lv</returns>
		private int TotalLevel()
		{
			// Sums all slots, e.g. levels 3 and 5 display 8.
			var totalLv = 0;
			for (int i = 0; i < this.currentLVs.Length; i++)
			{
				totalLv += currentLVs[i];
			}
			return totalLv;
		}


		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="data">会話データ</param>
		public ErrandSoulLinkPopup Initialize(VELBEVEX.Network.ErrandInfo.ResponseBody.BasicData.ErrandResultData data)
		{
			// The call order matters. SetSoulLinkStatus must read CharacterManager before
			// SoulLinkStatusUpdate overwrites it, and CreateExpTable reads the soulLinkDatas that
			// SetSoulLinkStatus fills.
			this.data = data;
			this.LvUpMonitoring();
			this.SetSoulLinkStatus(data);
			this.CreateExpTable();
			this.SoulLinkStatusUpdate();
			return this;
		}

		/// <summary>The screen button, as the scene joined it, and the soul-link scene, which starts as the popup opens.</summary>
		protected override void InitializeUI()
		{
			screenButton.OnClickAsObservable().Subscribe(OnSoulLinkAnimSkip).AddTo(this);
			StartCoroutine(SoulLinkAnim());
		}

		/// <summary>
		/// おつかい・絆演出スキップ
		/// </summary>
		private void OnSoulLinkAnimSkip(Unit a)
		{
			if (this.IsSoulLinkExpAnimEnd() == false)
			{
				for (int i = 0; i < this.soulLinkSettings.Length; i++)
				{
					this.soulLinkSettings[i].SkipSoulLinkEXPAnim();
					// Jumps the level counts to the after-values at once rather than waiting for
					// the observer. This indexes SoulLinkResultList by setting index, so the list
					// needs an entry per setting.
					this.currentLVs[i] = this.data.SoulLinkResultList[i].TargetSoulLinkInfo.AfterSoulLinkLevel;
				}
				this.totalLVText.text = this.TotalLevel().ToString();
			}
			else if (this.isSoulLinkEnd)
			{
				// Presses between the gauge end and isSoulLinkEnd, such as during level-up popups,
				// match neither branch and do nothing. After the close animation, 1 is emitted as
				// the result and the stream completes.
				this.popAnim.Close().Subscribe(__ => {
					this.bgp.OnNext(1);
					this.bgp.OnCompleted();
				}).AddTo(this);
			}
		}
	}
}
