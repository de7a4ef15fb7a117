/*
 * Controls a cutscene preview screen. Each character dropdown lists charaNames, and its selected
 * index picks an ID from charaIDs that is written into the matching actor context. The cutscene
 * dropdown lists fixed names with a placeholder at index 0. The play button starts or stops a
 * CutscenePlayer, hiding the canvas while a cutscene runs and showing it again when playback ends.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

namespace ValdeNor.Cutscene
{
	/// <summary>カットシーン確認画面用コントローラ</summary>
	public class CutsceneCheck : MonoBehaviour
	{
		/// <summary>
		/// Label texts the play button switches between.
		/// </summary>
		private const string kPlay = "PLAY";
		private const string kStop = "STOP";

		/// <summary>キャラID一覧</summary>
		[SerializeField]
		private int[] charaIDs = null;

		/// <summary>キャラ名一覧</summary>
		[SerializeField]
		private string[] charaNames = null;

		/// <summary>プレイヤー設定</summary>
		[SerializeField]
		private ActorSystem.ActorContext[] contexts = null;

		/// <summary>キャラクター選択</summary>
		[SerializeField]
		private Dropdown[] charaSelect = null;

		/// <summary>カットシーン名前</summary>
		private readonly string[] kCutsceneNames = new[]
		{
			"カットシーン選択",
			"act_la_001",
			"act_la_002",
			"act_la_003",
			"act_la_004",
			"act_la_005",
			"act_la_006",
			"dnc_la_keep_on_movin",
			"op_la_001",
			"op_la_002",
			"end_la_001",
			"end_la_002",
		};

		/// <summary>UIをキャンバスにラップする</summary>
		[SerializeField]
		private Canvas canvas = null;

		/// <summary>カットシーン ドロップダウンメニュー</summary>
		[SerializeField]
		private Dropdown dropdown = null;

		/// <summary>再生ボタンのラベル</summary>
		[SerializeField]
		private Text buttonLabel = null;

		/// <summary>再生中のカットシーン</summary>
		private CutscenePlayer player;

		/// <summary>初期化</summary>
		private void Awake()
		{
			for (int i = 0; i < charaSelect.Length; i++) {
				charaSelect[i].AddOptions(charaNames.Select(name => new Dropdown.OptionData() { text = name }).ToList());
				// Dropdown, context and ID arrays are indexed in parallel, so contexts needs at
				// least as many entries as charaSelect and charaIDs one per name.
				contexts[i].charaID = charaIDs[charaSelect[i].value];
			}

			dropdown.AddOptions(kCutsceneNames.Select(i => new Dropdown.OptionData() { text = i }).ToList());
			buttonLabel.text = kPlay;
		}

		/// <summary>Play/Stopボタンが押された</summary>
		public void OnPlayDown()
		{
			// A live player means something is playing, so the button acts as stop.
			if (player) {
				StopCutscene();
			} else {
				PlayCutscene();
			}
		}

		/// <summary>キャラクターの選択が変更された</summary>
		public void OnCharaChanged(int index)
		{
			// index is the dropdown's slot, and its current value chooses the ID.
			contexts[index].charaID	= charaIDs[charaSelect[index].value];
		}

		/// <summary>シーンを再生終了する</summary>
		private void StopCutscene()
		{
			if (!player) {
				return;
			}

			// Destroying the player's object ends the cutscene; the label then goes back to PLAY.
			Destroy(player.gameObject);
			player				= null;
			buttonLabel.text	= kPlay;
		}

		/// <summary>シーンを再生する</summary>
		private void PlayCutscene()
		{
			// Index 0 is the placeholder entry, so nothing plays until a real cutscene is chosen.
			if (dropdown.value <= 0) {
				return;
			}

			// OnEnded also runs when the player is destroyed by Stop, so the canvas comes back
			// either way.
			player = CutscenePlayer.Create(null, kCutsceneNames[dropdown.value], OnEnded);
			// Create returns null when the data is missing, leaving the canvas and label as they
			// were.
			if (!player) {
				return;
			}
			player.Play();
			canvas.						enabled = false;
			buttonLabel.text		= kStop;
		}

		/// <summary>終了時の処理</summary>
		private void OnEnded()
		{
			// Brings the selection UI back once playback is over.
			canvas.enabled = true;
		}
	}
}
