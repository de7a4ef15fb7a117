/*
 * Runs the team-renaming popup. Initialize fills the input with the current team name and sets the
 * title text, and CurrentTeamName reads the typed text back. Close only completes the popup's
 * stream, while decide emits first. Because of this, a caller that acts on emitted values renames
 * only after decide, and both buttons wait for the close animation.
 */
using Game;
using VELBEVEX;
using ValdeNor.Team;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using static ValdeNor.LocalizeText.LocalizeTextManager;
using static ValdeNor.LocalizeText.TextType.UnitMake;

namespace ValdeNor.UI {
	public class TeamNamePopup : PopupBase {

		[SerializeField]
		Button closeButton;
		[SerializeField]
		Button decideButton;

		[SerializeField]
		InputField teamNameInput;

		[SerializeField]
		Text teamNameText;

		private string inputName = string.Empty;

		private const int characterLimit = 12;

		public string CurrentTeamName {
			get {
				// Returns the input text as typed, without trimming.
				return teamNameInput.text;
			}
		}

		public TeamNamePopup Initialize() {
			teamNameInput.text = TeamManager.Instance.CurrentTeam.TeamName;
			teamNameText.text = GetText(TeamName);
			return this;
		}

		/// <summary>The close and decide buttons, as the scene joined them: decide sends 1 before completing.</summary>
		protected override void InitializeUI() {
			// SelectMany holds each button's signal until popAnim.Close finishes. The
			// null-conditional calls skip signalling when bgp is unset.
			closeButton.onClick.AsObservable().SelectMany(_ => popAnim.Close()).Subscribe(__ => bgp?.OnCompleted()).AddTo(this);
			decideButton.onClick.AsObservable().SelectMany(_ => popAnim.Close()).Subscribe(__ => { bgp?.OnNext(1); bgp?.OnCompleted(); }).AddTo(this);
		}
	}
}
