/*
 * Creates popups with canvas sorting orders that do not clash, and plays reward popups one at a
 * time. Each reward call queues coroutines in popupList: one for each reward whose type passes
 * PlayAnimation, then one list popup holding every reward. PopupListPlay or IEOpenRewardPopup
 * drains the queue front first, waiting for each popup's stream to complete before building the
 * next one. The isPlayingPopups flag stops PopupListPlay from starting a second drain. endAction
 * is shared by all calls and runs once, when the queue empties.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ValdeNor.Item;
using ValdeNor.UI;
using UniRx;
using UnityEngine;

/// <summary> 開けるポップアップ一元管理するクラス</summary>
public class PopupManager : Game.Require.DontDestroy<PopupManager>
{
	/// <summary> デフォルトダイアログのプレハブ </summary>
	[SerializeField] private PopupDialog defaultDialogPrefs;
	[SerializeField] private PopupAnimatorCustom popupAnimatorCustomPrefab;
	private int sortingOrder;

	[SerializeField] private RewardPopup rewardPopup;
	[SerializeField] private RewardListPopup rewardListPopup;

	/// <summary>
	/// Shared completion callback. A new onEnded replaces any earlier one, and it fires once when
	/// the whole queue has drained, not once per call.
	/// </summary>
	private System.Action endAction;
	/// <summary>
	/// Sorting orders handed out and not yet given back. An order leaves this list only through
	/// RemoveOrderList.
	/// </summary>
	private List<int> orderList = new List<int>();

	private List<SkillTreeRewardData> skillTreeRewardList = new List<SkillTreeRewardData>();
	/// <summary>
	/// Pending popup coroutines, run in insertion order. Each entry is an iterator object, so no
	/// popup is built until its turn comes.
	/// </summary>
	private List<IEnumerator> popupList = new List<IEnumerator>();
	private List<IEnumerator> PopupList => popupList;
	private bool isPlayingPopups;

	public RewardPopup RewardPopup => rewardPopup;

	/// <summary>デフォルトのダイアログを生成します。</summary>
	public PopupDialog CreateDefaultDialog()
	{
		PopupDialog popup = Instantiate(defaultDialogPrefs);
		popup.Initialize();
		sortingOrder = popup.GetCanvasSortingOrder();
		// On a clash, the popup jumps above every order still listed: with orderList {10, 11} and
		// a prefab order of 10, it gets 12. A prefab order that is free is kept as is.
		if (orderList.Count > 0 && orderList.Contains(sortingOrder))
		{
			sortingOrder = orderList.Max() + 1;
			popup.SetCanvasSortingOrder(sortingOrder);
		}
		orderList.Add(sortingOrder);	// 重複した sortingOrderが積まれないように管理
		return popup;
	}

	/// <summary>オリジナルポップアップの生成（ポップアップにsetして表示できるポップアップ）<br/>
	/// UniRx型のmerge返しのみ対応</summary>
	public PopupAnimatorCustom CreateCustomDialog(PopupBase popupBase)
	{
		PopupAnimatorCustom popup = Instantiate(popupAnimatorCustomPrefab);
		popup.Set(popupBase);

		sortingOrder = popup.GetCanvasSortingOrder();
		if (orderList.Count > 0 && orderList.Contains(sortingOrder))
		{
			sortingOrder = orderList.Max() + 1;
			popup.SetCanvasSortingOrder(sortingOrder);
		}
		orderList.Add(sortingOrder);
		return popup;
	}

	/// <summary>setするインスタンスのポップアップを再利用して生成（ポップアップにsetして表示できるポップアップ）</summary>
	public PopupAnimatorCustom SetPopup(PopupBase popupInstance)
	{
		PopupAnimatorCustom popup = Instantiate(popupAnimatorCustomPrefab);
		popup.SetInstance(popupInstance);

		// 現在開いているポップアップレイヤーとかぶらないようにチェック&変更処理
		sortingOrder = popup.GetCanvasSortingOrder();
		if (orderList.Count > 0 && orderList.Contains(sortingOrder))
		{
			sortingOrder = orderList.Max() + 1;
			popup.SetCanvasSortingOrder(sortingOrder);
		}
		orderList.Add(sortingOrder);
		return popup;
	}

	/// <summary>ポップアップの表示順管理リストから指定されたorderを削除します</summary>
	public void RemoveOrderList(int order)
	{
		orderList.Remove(order);
	}

	// 報酬ポップアップの開始
	public void OpenRewardPopup(RewardData reward, string getText = "", System.Action onEnded = null)
	{
		// Assigned even when onEnded is null, so a null here clears a callback left by an earlier
		// queued call. The array overload below assigns only non-null values.
		endAction = onEnded;
		List<RewardData> list = new List<RewardData> { reward };
		OpenRewardPopup(list.ToArray(), getText, onEnded);
	}
	public void OpenRewardPopup(RewardData[] rewards, string getText = "", System.Action onEnded = null)
	{
		if (onEnded != null)
		{
			endAction = onEnded;
		}

		for (int i = 0; i < rewards.Length; i++)
		{
			// A reward that fails the type filter gets no popup of its own but still appears in
			// the list popup queued after it.
			if (PlayAnimation(rewards[i].ItemType))
			{
				popupList.Add(SetRewardPopup(rewards[i], getText));
			}
		}
		// The list popup always ends the batch. For an empty array it is the only entry queued.
		popupList.Add(OpenRewardListPopup(rewards));

		// Each call plays the shared popupList. If it is already being shown, the new entries
		// join the running queue.
		PopupListPlay();
	}
	public IEnumerator IEOpenRewardPopup(RewardData reward, string getText = "", System.Action onEnded = null)
	{
		endAction = onEnded;
		List<RewardData> data = new List<RewardData> { reward };
		// Passes null so the array overload keeps the endAction just set, which may itself be
		// null.
		yield return IEOpenRewardPopup(data.ToArray(), getText, null);
	}
	public IEnumerator IEOpenRewardPopup(RewardData[] rewards, string getText = "", System.Action onEnded = null)
	{
		if (onEnded != null)
		{
			endAction = onEnded;
		}

		for (int i = 0; i < rewards.Length; i++)
		{
			if (PlayAnimation(rewards[i].ItemType))
			{
				popupList.Add(SetRewardPopup(rewards[i], getText));
			}
		}
		popupList.Add(OpenRewardListPopup(rewards));

		// Drains the queue inside the caller's coroutine rather than through PopupListPlay. The
		// caller resumes only after every queued popup has closed, including any queued by other
		// calls in the meantime.
		yield return OpenRewardsPopup();
	}

	// 報酬ポップアップの開始
	public void OpenRewardPopup(VELBEVEX.Network.CardSkillTreeBulkOpen.ResponseBody.BasicData.PanelOpenRewardData[] rewards, System.Action onEnded = null)
	{
		endAction = onEnded;

		// Cleared and refilled on each call. The ToArray below copies it, so a later call that
		// clears it does not change a batch already queued.
		skillTreeRewardList.Clear();
		for (int i = 0; i < rewards.Length; i++)
		{
			SkillTreeRewardData data = new SkillTreeRewardData(rewards[i]);

			if (PlayAnimation(data.ItemType))
			{
				popupList.Add(SetRewardPopup(data));
			}

			skillTreeRewardList.Add(data);
		}
		popupList.Add(OpenRewardListPopup(skillTreeRewardList.ToArray()));

		PopupListPlay();
	}

	// 報酬ポップアップの開始
	public void OpenRewardPopup(VELBEVEX.Network.CardSkillTreeOpen.ResponseBody.BasicData.PanelOpenRewardData reward, int rewardValue, System.Action onEnded = null)
	{
		endAction = onEnded;

		skillTreeRewardList.Clear();
		SkillTreeRewardData data = new SkillTreeRewardData(reward, rewardValue);

		if (PlayAnimation(data.ItemType))
		{
			popupList.Add(SetRewardPopup(data));
		}

		skillTreeRewardList.Add(data);
		popupList.Add(OpenRewardListPopup(skillTreeRewardList.ToArray()));

		PopupListPlay();
	}

	/// <summary>
	/// Decides which ItemType values get their own animated popup before the list. None and any
	/// value not listed give false; the listed ones give true.
	/// </summary>
	public bool PlayAnimation(ItemType type)
	{
		switch (type)
		{
			case ItemType.None:
				return false;
			case ItemType.Card:
				return true;
			case ItemType.Title:
				return true;
			case ItemType.Icon:
				return true;
			case ItemType.Voice:
				return true;
			case ItemType.Costume:
				return true;
			case ItemType.KillerTrick:
				return true;
			case ItemType.Accessory:
				return true;
			case ItemType.StoryMain:
				return true;
			case ItemType.StoryChara:
				return true;
			case ItemType.StorySoulLink:
				return true;
			case ItemType.StoryStill:
				return true;
			case ItemType.StoryEvent:
				return true;
			case ItemType.Ticket:
				return true;
			default:
				return false;
		}
	}
	/// <summary>
	/// Active, Elegant and Stylish skip the popup of their own, and every other skill tree type
	/// gets one. RewardListPopup gives these same three a count label.
	/// </summary>
	private bool PlayAnimation(SkillTreeItemType type)
	{
		switch (type)
		{
			case SkillTreeItemType.Active:
			case SkillTreeItemType.Elegant:
			case SkillTreeItemType.Stylish:
				return false;
		}
		return true;
	}

	// 通常版
	#region rewardPopup
	private IEnumerator SetRewardPopup(RewardData data, string getText)
	{
		bool isPopupEnd = false;

		// Runs only when the queue reaches this entry. Values from the Open stream are ignored;
		// its completion both releases the wait below and destroys the wrapper.
		var popupAnimatorReward = PopupManager.Instance.CreateCustomDialog(rewardPopup);
		RewardPopup popup = (RewardPopup)popupAnimatorReward.Popup;
		popup.Initialize(data, getText).Open().Subscribe(
			__ => { },
			() =>
			{
				isPopupEnd = true;
				Destroy(popupAnimatorReward.gameObject);
			}
		)
		.AddTo(popupAnimatorReward.gameObject);
		// The queue loop stays on this entry until completion sets the flag. A stream that never
		// completes holds the queue here.
		yield return new WaitWhile(() => !isPopupEnd);
	}
	private IEnumerator SetRewardPopup(SkillTreeRewardData data)
	{
		bool isPopupEnd = false;

		var popupAnimatorReward = PopupManager.Instance.CreateCustomDialog(rewardPopup);
		RewardPopup popup = (RewardPopup)popupAnimatorReward.Popup;
		popup.Initialize(data).Open().Subscribe(
			__ => { },
			() =>
			{
				isPopupEnd = true;
				Destroy(popupAnimatorReward.gameObject);
			}
		)
		.AddTo(popupAnimatorReward.gameObject);
		yield return new WaitWhile(() => !isPopupEnd);
	}

	private IEnumerator OpenRewardListPopup(RewardData[] datas)
	{
		bool isPopupEnd = false;

		var popupAnimatorReward = PopupManager.Instance.CreateCustomDialog(rewardListPopup);
		RewardListPopup popup = (RewardListPopup)popupAnimatorReward.Popup;
		popup.Initialize(datas).Open().Subscribe(
			__ => { },
			() =>
			{
				isPopupEnd = true;
				Destroy(popupAnimatorReward.gameObject);
			}
		)
		.AddTo(popupAnimatorReward.gameObject);
		yield return new WaitWhile(() => !isPopupEnd);
	}
	private IEnumerator OpenRewardListPopup(SkillTreeRewardData[] datas)
	{
		bool isPopupEnd = false;

		var popupAnimatorReward = PopupManager.Instance.CreateCustomDialog(rewardListPopup);
		RewardListPopup popup = (RewardListPopup)popupAnimatorReward.Popup;
		popup.Initialize(datas).Open().Subscribe(
			__ => { },
			() =>
			{
				isPopupEnd = true;
				Destroy(popupAnimatorReward.gameObject);
			}
		)
		.AddTo(popupAnimatorReward.gameObject);
		yield return new WaitWhile(() => !isPopupEnd);
	}

	// 保持する ポップアップ
	public void PopupListPlay()
	{
		if (isPlayingPopups)
		{
			return;
		}
		StartCoroutine(OpenRewardsPopup());
	}

	// ポップアップのリストで来た順に表示
	private IEnumerator OpenRewardsPopup()
	{
		isPlayingPopups = true;
		while (popupList.Count > 0)
		{
			var popup = popupList[0];
			// Removing the entry before yielding lets entries appended while this popup plays line
			// up behind it.
			popupList.RemoveAt(0);
			yield return popup;
		}
		// The flag is cleared before endAction runs, so the callback may queue popups and start a
		// new drain.
		isPlayingPopups = false;
		popupList.Clear();
		if (endAction != null)
		{
			endAction();
			endAction = null;
		}
	}
	#endregion popupLogic

	protected override void OnDestroy()
	{
		popupList.Clear();
		popupList = null;
		skillTreeRewardList.Clear();
		skillTreeRewardList = null;
		endAction = null;
	}
}
