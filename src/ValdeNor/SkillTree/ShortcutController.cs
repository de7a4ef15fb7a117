/*
 * Builds the skill tree's shortcut panel and slides it in and out. SetShortcut destroys the
 * entries from the previous call, then groups the given nodes by reward type, skipping the types
 * IsShortcutType rejects. It clones the hidden template once per group, giving each clone its
 * panel infos and an icon looked up by the group key. A click on a clone passes that clone's panel
 * ID to the callback stored by InitShortcut. Open and Close tween the anchored position linearly
 * between closePos and openPos.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ValdeNor.Item;
using UniRx;
using UnityEngine;

namespace ValdeNor.SkillTree
{
	public class ShortcutController : MonoBehaviour
	{
		[SerializeField]
		private ShortcutContent shortcutContent;

		[SerializeField]
		private Transform contentParent;

		[SerializeField]
		private RectTransform rectTransform;

		[SerializeField]
		private Vector3 openPos;

		[SerializeField]
		private Vector3 closePos;

		[SerializeField]
		private float duration = 0.1f;

		private Action<int> shortcutTapAction;

		private List<ShortcutContent> shortcutContentList = new List<ShortcutContent>();

		private Sequence moveSequence;

		/// <summary>
		/// Hides the template so only its clones appear as entries.
		/// </summary>
		private void Awake()
		{
			((Component)shortcutContent).gameObject.SetActive(false);
		}

		public void InitShortcut(Action<int> tapAction)
		{
			shortcutTapAction = tapAction;
		}

		public void SetShortcut(SkillTreeNode[] skillTreeNodes)
		{
			foreach (ShortcutContent shortcutContent in shortcutContentList)
			{
				UnityEngine.Object.Destroy(((Component)shortcutContent).gameObject);
			}
			shortcutContentList.Clear();
			Dictionary<int, List<ShortcutPanelInfo>> dictionary = new Dictionary<int, List<ShortcutPanelInfo>>();
			for (int i = 0; i < skillTreeNodes.Length; i++)
			{
				RewardType rewardType = skillTreeNodes[i].SkillTreeData.PanelData.RewardType;
				if (IsShortcutType(rewardType))
				{
					ShortcutPanelInfo item = new ShortcutPanelInfo
					{
						PanelID = skillTreeNodes[i].SkillTreeData.PanelID,
						IsOpen = (skillTreeNodes[i].SkillTreeData.OpenType == OpenType.Open)
					};
					// Nodes with reward types A, A, B give two groups, so two clones are made.
					if (!dictionary.ContainsKey((int)rewardType))
					{
						List<ShortcutPanelInfo> list = new List<ShortcutPanelInfo>();
						list.Add(item);
						dictionary.Add((int)rewardType, list);
					}
					else
					{
						dictionary[(int)rewardType].Add(item);
					}
				}
			}
			((Component)shortcutContent).gameObject.SetActive(true);
			// The template was activated just before this loop so clones start active, and it is
			// hidden again after the loop.
			foreach (KeyValuePair<int, List<ShortcutPanelInfo>> item2 in dictionary)
			{
				ShortcutContent content = UnityEngine.Object.Instantiate(shortcutContent, contentParent);
				content.SetShortcut(item2.Value, SingletonMonoBehaviour<SkillTreeManager>.Instance.GetShortcutIcon((SkillTreeItemType)item2.Key));
				shortcutContentList.Add(content);
				// The callback is read at tap time, so a null callback means taps do nothing.
				content.OnClick().Subscribe(delegate
				{
					if (shortcutTapAction != null)
					{
						shortcutTapAction(content.GetPanelID());
					}
				});
			}
			((Component)shortcutContent).gameObject.SetActive(false);
		}

		/// <summary>
		/// Only Active, Stylish and Elegant are excluded. Every other reward type gets a shortcut.
		/// </summary>
		private bool IsShortcutType(RewardType rewardType)
		{
			switch (rewardType)
			{
				case RewardType.Active:
				case RewardType.Stylish:
				case RewardType.Elegant:
					return false;
				default:
					return true;
			}
		}

		public void Open()
		{
			// Snaps to the closed position first, so the slide always starts from closed.
			rectTransform.anchoredPosition = closePos;
			moveSequence = DOTween.Sequence();
			moveSequence.Append(rectTransform.DOAnchorPos(openPos, duration).SetEase(Ease.Linear));
		}

		public void Close()
		{
			// Unlike Open, this starts from the current position.
			moveSequence = DOTween.Sequence();
			moveSequence.Append(rectTransform.DOAnchorPos(closePos, duration).SetEase(Ease.Linear).OnComplete(delegate
			{
			}));
		}

		private void OnDestroy()
		{
			if (shortcutContentList.Count > 0)
			{
				for (int i = 0; i < shortcutContentList.Count; i++)
				{
					UnityEngine.Object.Destroy(((Component)shortcutContentList[i]).gameObject);
					shortcutContentList[i] = null;
				}
			}
			shortcutContentList.Clear();
			shortcutContentList = null;
			shortcutTapAction = null;
		}
	}
}
