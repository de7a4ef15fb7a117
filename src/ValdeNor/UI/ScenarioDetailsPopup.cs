/*
 * Popup that shows a scenario's title, summary and character icons. Initialize hides the
 * animation, sets localized headings, and picks the soul-link or default character layout by
 * StoryOptionType. It shows the read button only for unlocked scenarios, and main scenarios also
 * need enough user rank. The read handler closes the animation and sends 1 and then completion
 * through bgp, while the close handler only completes, so a subscriber can tell them apart. Icons
 * are clones of a template object and are destroyed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using ValdeNor.Story;
using ValdeNor.DanceBattle;
using ValdeNor.User;
using ValdeNor.Character;

namespace ValdeNor.UI
{
	/// <summary>
	/// シナリオ詳細ポップアップ
	/// </summary>
	public class ScenarioDetailsPopup : PopupBase
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Button readButton;
		/// <summary>
		/// Compared against each icon index. Indexes below it go to the first row and the rest go
		/// to the second.
		/// </summary>
		[SerializeField, Header("顔アイコン行の最大個数")]
		private float characterIconNum = 9;
		[SerializeField]
		private Transform characterIconParent;
		[SerializeField]
		private Transform characterIconParent2;
		[SerializeField]
		private Transform soulLinkIconParent;
		[SerializeField]
		private GameObject characterIcon;
		[SerializeField]
		private Text title;
		[SerializeField]
		private Text characterTitle;
		[SerializeField]
		private Text summaryTitle;
		[SerializeField]
		private Text summary;
		[SerializeField]
		private Text catchCopy;
		[SerializeField]
		private GameObject defaultCharacter;
		[SerializeField]
		private GameObject soulLinkCharacter;

		/// <summary>
		/// Holds the clones so OnDestroy can remove them. It is assigned in CreateCharacterIcon.
		/// </summary>
		private GameObject[] characterIconObjArray;

		/// <summary>
		/// 初期化処理
		/// </summary>
		public ScenarioDetailsPopup Initialize(StoryOptionType type, StoryScenario scenario)
		{
            popAnim.Hide();

			// テキストの設定
			characterTitle.text = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.StorySelect.ScenarioDetailsDancer);
			summaryTitle.text = LocalizeText.LocalizeTextManager.GetText(LocalizeText.TextType.StorySelect.ScenarioDetailsSynopsis);

			switch (type)
			{
				case StoryOptionType.SoulLinkScenario:
					soulLinkCharacter.SetActive(true);
					CreateCharacterIcon(scenario.CharacterIDArray, true);
					readButton.gameObject.SetActive(scenario.OpenType != OpenType.Lock);
					catchCopy.text = scenario.CatchCopy;
					break;

				case StoryOptionType.MainScenario:
					defaultCharacter.SetActive(true);
					CreateCharacterIcon(scenario.CharacterIDArray, false);
					// Needs Rank at least OpenValue. For example, Rank 5 with OpenValue 6 hides
					// the button, and Rank 6 shows it.
					readButton.gameObject.SetActive(scenario.OpenType != OpenType.Lock && !(UserMaster.UserData.Rank < scenario.OpenValue));
					break;

				default:
					defaultCharacter.SetActive(true);
					CreateCharacterIcon(scenario.CharacterIDArray, false);
					readButton.gameObject.SetActive(scenario.OpenType != OpenType.Lock);
					break;
			}
			title.text = scenario.StoryTitle;
            summary.text = scenario.Summary;

			return this;
		}

		/// <summary>
		/// The template is activated while cloning so the clones start active, then deactivated so
		/// only the clones show. Soul link puts every icon under soulLinkIconParent. Otherwise,
		/// with characterIconNum 9 and 12 IDs, indexes 0–8 go under the first parent and 9–11 under
		/// the second.
		/// </summary>
		private void CreateCharacterIcon(int[] characterIDs, bool isSoulLink)
		{
			characterIcon.SetActive(true);
			characterIconObjArray = new GameObject[characterIDs.Length];
			for (int i = 0; i < characterIDs.Length; i++)
			{
				if (isSoulLink)
				{
					characterIconObjArray[i] = Instantiate(characterIcon, soulLinkIconParent);
				}
				else
				{
					if(i < characterIconNum)
					{
						characterIconObjArray[i] = Instantiate(characterIcon, characterIconParent);
					}
					else
					{
						characterIconObjArray[i] = Instantiate(characterIcon, characterIconParent2);
					}
					
				}
				// Each clone's Image is loaded with the icon for the matching character ID.
				CharacterManager.Instance.LoadCharaIcon(characterIDs[i], characterIconObjArray[i].GetComponent<Image>());
			}
			characterIcon.SetActive(false);
		}
        private void OnCloseButtonClicked(Unit _)
        {
            // bgp is only completed here, with no value, which marks a close without reading.
            popAnim.Close()
                .Subscribe(__ =>
                {
                    // 閉じた時の挙動
                    if (bgp != null)
                    {
                        bgp.OnCompleted();
                    }
                })
                .AddTo(this);
        }

        private void OnReadButtonClicked(Unit _)
        {
            popAnim.Close()
                .Subscribe(__ =>
                {
                    // 閉じた時の挙動
                    if (bgp != null)
                    {
                        // 1 is sent before completion so the subscriber receives the read choice
                        // before the stream ends.
                        bgp.OnNext(1);
                        bgp.OnCompleted();
                    }
                })
                .AddTo(this);
        }

		void OnDestroy()
		{
            // Destroys every clone made by CreateCharacterIcon; the hidden template itself is left
            // in place.
            for (int i = 0; i < characterIconObjArray.Length; i++)
            {
                Destroy(characterIconObjArray[i]);
                characterIconObjArray[i] = null;
            }
        }
    }
}
