/*
 * Shows the tutorial-completion reward choice: Init splits the rewards into columns of three
 * cards, and a tapped card calls Selected, which stores its ID and sets isSelected. A per-frame
 * watch on isSelected runs ShowObjects whenever the buttons' visibility disagrees with the
 * selection. ShowObjects fills or leaves the profile view, plays the card and button animations,
 * and holds isBusy until the button animation ends. Cancel clears the selection; Decide requests
 * the reward for the chosen ID, records progress, adds the card, closes the popup and passes the
 * reward to result.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using VELBEVEX.Network;
using VELBEVEX.Network.Common;
using VELBEVEX.Excel;
using ValdeNor.LocalizeText;
using ValdeNor.Card;
using ValdeNor.UI;
using ValdeNor.User;
using Game.Require;
using CommonEnums;

namespace ValdeNor.Tutorial
{
	public class TutorialCompleteRewardPopup : PopupBaseCustom<VELBEVEX.Network.Common.RewardData>
	{
		[SerializeField] private Text title;
		[SerializeField] private Text description;
		[SerializeField] private GameObject buttonsParent;
		[SerializeField] private GameObject selectCardView;
		[SerializeField] private Animator cardViewAnim;
		[SerializeField] private Animator buttonsAnim;
		[SerializeField] private TutorialCompleteRewardColum[] colums;

		[SerializeField] private Button decide;
		[SerializeField] private Text decideText;
		[SerializeField] private Button cancel;

		[SerializeField] private Image selectCardImage;
		[SerializeField] private Text selectCardName;
		[SerializeField] private Text selectDancerName;
		[SerializeField] private Text catchPhrase;
		[SerializeField] private GameObject cancelLine;

		[SerializeField] private Text dancerName;
		[SerializeField] private Text cvName;
		[SerializeField] private Text romanizedDancerName;
		[SerializeField] private Text teamNameLabel;
		[SerializeField] private Text teamName;
		[SerializeField] private Text gradeLabel;
		[SerializeField] private Text grade;
		[SerializeField] private Text heightLabel;
		[SerializeField] private Text height;
		[SerializeField] private Text birthdayLabel;
		[SerializeField] private Text birthday;


		/// <summary>
		/// Cards per column; rewards are handed out in groups of this size.
		/// </summary>
		private const  int       rowNums        = 3;
		/// <summary>
		/// -1 until Init, then the number of filled columns that IsReady waits for.
		/// </summary>
		private        int       maxColum       = -1;
		/// <summary>
		/// -1 while nothing is chosen; otherwise the ID reported by the tapped card.
		/// </summary>
		private        int       selectID       = -1;
		private        bool      isSelected     = false;
		private const  string    listViewAnim         = "ListView";
		private const  string    selectCardViewAnim   = "SelectedCardView";
		private const  string    buttonsInAnim         = "ButtonsIn";
		private const  string    buttonsOutAnim        = "ButtonsOut";
		/*******************************
		 * public Properties
		 ******************************/
		public bool IsReady => colums.Count(colum => colum.IsReady) == maxColum;

		/*******************************
		 * public Methods
		 ******************************/
		/// <summary>
		/// Hands the rewards to the columns, rowNums cards each; a column without a full set stays
		/// hidden and is not waited for.
		/// </summary>
		public void Init(TutorialCompRewardList.ResponseBody.BasicData.RewardData[] rewards)
		{
			maxColum = 0;
			// The prefab held one column a row of rowNums cards; where none were set they are made here, as children.
			if ( colums.Length == 0 ) colums = Enumerable.Range(0, rewards.Length / rowNums).Select(i => { var colum = new GameObject("colum" + i, typeof(TutorialCompleteRewardColum)); colum.transform.SetParent(transform, false); return colum.GetComponent<TutorialCompleteRewardColum>(); }).ToArray();
			for ( var i = 0; i < colums.Length; i++ )
			{
				// Column i takes rewards i*3 to i*3+2; with seven rewards, column 2 gets only the
				// seventh, so it is hidden and skipped.
				var columRewards = rewards.Skip(i * rowNums).Take(rowNums).ToArray();
				colums[i].gameObject.SetActive(columRewards.Length == rowNums);
				if ( columRewards.Length < rowNums ) continue;
				colums[i].Init(columRewards, Selected);
				maxColum++;
			}
			// The scene joined the decide and cancel buttons, and the selection switches the view.
			decide.OnClickAsObservable().Where(_ => CanDecideAction).Subscribe(Decide).AddTo(gameObject);
			cancel.OnClickAsObservable().Where(_ => CanAction).Subscribe(Cancel).AddTo(gameObject);
			// Polls isSelected every frame; SetDecideInteractable ignores the value and compares
			// the selection with the buttons' visibility itself.
			this.ObserveEveryValueChanged(_ => isSelected).Subscribe(SetDecideInteractable).AddTo(gameObject);
		}

		/*******************************
		 * private Methods
		 ******************************/
		private bool isBusy = false;
		/// <summary>
		/// Hashes of the animator state names, used both to play states and to recognise the
		/// current one while waiting.
		/// </summary>
		private int selectCardViewAnimHash = Animator.StringToHash("SelectedCardView");
		private int buttonsInAnimHash = Animator.StringToHash("ButtonsIn");
		private int currentHash;
		private float normalizeTime;
		private AnimatorStateInfo buttonAnim;
		private int listViewAnimHash = Animator.StringToHash("ListView");
		private int buttonsOutAnimHash = Animator.StringToHash("ButtonsOut");
		
		private void ShowObjects(bool isTween)
		{
			// Set before anything plays and cleared only when the button animation completes; it
			// blocks selecting, deciding and cancelling meanwhile.
			isBusy = true;
			selectCardView.gameObject.SetActive(isSelected);
			if ( isSelected )
			{
				var path = "CharacterProfileData";
				var data = Resources.Load<CharacterProfileData>(path);
				// The selected ID must have a row here, since the lines below read its fields
				// without a null check.
				var table = data.param.FirstOrDefault((p) => p.CharacterID == selectID);
				dancerName.text = table.CharacterName;
				romanizedDancerName.text = table.EnglishName;
				teamNameLabel.text = LocalizeTextManager.GetText(TextType.FirstCardSelect.TeamName);
				gradeLabel.text = LocalizeTextManager.GetText(TextType.FirstCardSelect.Grade);
				heightLabel.text = LocalizeTextManager.GetText(TextType.FirstCardSelect.Height);
				birthdayLabel.text = LocalizeTextManager.GetText(TextType.FirstCardSelect.Birthday);
				teamName.text = CommonEnums.CommonEnums.GetTeamName((CommonEnums.TeamID)table.TeamID);
				grade.text = table.School;
				height.text = table.Height;
				birthday.text = table.Birthday;
				catchPhrase.text = table.CatchCopy;
				cancelLine.SetActive(selectID == 4);
				cvName.text = table.Cv;
				description.gameObject.SetActive(false);
				buttonsParent.gameObject.SetActive(isSelected);
				cardViewAnim.Play(selectCardViewAnimHash, 0, 0);
				buttonsAnim.Play(buttonsInAnimHash, 0, 0);
				// Samples the animator each frame and ends once it is in ButtonsIn with
				// normalizedTime past 1; the check uses the previous frame's sample, since the
				// subscriber updates the fields after it.
				this.UpdateAsObservable()
					.TakeWhile(__ => currentHash != buttonsInAnimHash || currentHash == buttonsInAnimHash && 1f >= normalizeTime)
					.Subscribe(__ =>
					{
						buttonAnim      = buttonsAnim.GetCurrentAnimatorStateInfo(0);
						currentHash     = buttonAnim.shortNameHash;
						normalizeTime   = buttonAnim.normalizedTime;
					}, () =>
					{
						// Reset so the next wait does not end on its first frame from a stale
						// time.
						normalizeTime = 0;
						isBusy = false;
						buttonsParent.gameObject.SetActive(isSelected);
					})
					.AddTo(gameObject);
			}
			else
			{
				cardViewAnim.Play(listViewAnimHash, 0, 0);
				buttonsAnim.Play(buttonsOutAnimHash, 0, 0);
				// Same wait as above, for ButtonsOut; the buttons stay visible during it and are
				// hidden at completion, since isSelected is then false.
				this.UpdateAsObservable()
					.TakeWhile(__ => currentHash != buttonsOutAnimHash || currentHash == buttonsOutAnimHash && 1f >= normalizeTime)
					.Subscribe(__ =>
					{
						buttonAnim      = buttonsAnim.GetCurrentAnimatorStateInfo(0);
						currentHash     = buttonAnim.shortNameHash;
						normalizeTime   = buttonAnim.normalizedTime;
					}, () =>
					{
						normalizeTime = 0;
						isBusy = false;
						buttonsParent.gameObject.SetActive(isSelected);
					})
					.AddTo(gameObject);
			}
		}

		private bool CanAction => !isBusy;

		private void SetDecideInteractable(bool _)
		{
			// Acts only on a mismatch: selected with buttons hidden shows the card view,
			// unselected with buttons shown returns to the list; matching states, such as the
			// unselected start, do nothing.
			if ( !(isSelected && !buttonsParent.activeSelf || !isSelected && buttonsParent.activeSelf) ) return;
			ShowObjects(true);
		}

		private void Decide(Unit _)
		{
			var req = new TutorialGetReward(selectID);
			req.OnRequestAsObservable()
			   .Subscribe(_data =>
				{
					// Progress, the reward flag and the new card are recorded before closing, and
					// the reward reaches result only after Close emits.
					DontDestroy<TutorialManager>.Instance.Progress = (int)TutorialManager.Type.FinishCompleteReward;
					UserMaster.SetRewardGetFlag(true);
					SingletonMonoBehaviour<CardManager>.Instance.AddCardData(_data.ResponseData.CardInfo);
					Close().Subscribe(__ =>
					{
						if ( result == null ) return;
						result.OnNext(_data.ResponseData.Reward);
						result.OnCompleted();
					}).AddTo(gameObject);
				})
			   .AddTo(gameObject);
		}

		private bool CanDecideAction => !isBusy;

		private void Cancel(Unit _)
		{
			description.gameObject.SetActive(true);
			selectID = -1;
			selectCardImage.sprite = null;
			selectCardName.text = string.Empty;
			selectDancerName.text = string.Empty;
			// Clearing isSelected lets the per-frame watch run the list-view branch of
			// ShowObjects.
			isSelected = false;
		}

		private void Selected(int rewardID, Sprite cardSprite, string cardName, string dancerName)
		{
			// Taps during an animation are dropped, so a running ShowObjects is not overlapped.
			if ( isBusy ) return;
			selectID              = rewardID;
			selectCardImage.sprite = cardSprite;
			selectCardName.text   = cardName;
			selectDancerName.text = dancerName;
			isSelected            = true;
		}
	}
}
