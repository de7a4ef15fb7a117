/*
 * Defines tutorial steps as ScriptableObject assets. Each subclass turns itself into a function by
 * delegating to one TutorialManager method and passing along its own serialized settings. The
 * shared base fields are id, time, type, value, toBeContinued and label. Because MakeStep returns
 * a lambda, the manager call runs only when that function is invoked, not when MakeStep runs. This
 * lets a caller build a whole sequence of steps first.
 */
using System;
using UnityEngine;
using UniRx;

namespace ValdeNor.Tutorial
{
	/// <summary>
	/// チュートリアルステップのベースクラス
	/// </summary>
	public abstract class DanceTutorialStep : ScriptableObject
	{
		[SerializeField]
		public float time;
		[SerializeField]
		public DanceTutorialType type;
		/// <summary>
		/// For NaviDialog this is the dialog id passed to the manager, and for FocusUI it is the
		/// first UI id.
		/// </summary>
		[SerializeField]
		public string id;
		[SerializeField]
		public float value;
		[SerializeField]
		public bool toBeContinued;
		[SerializeField]
		public string label;

		/// <summary>
		/// Every implementation here ignores the Unit argument and returns whatever observable the
		/// manager method gives back.
		/// </summary>
		public abstract Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager);
	}

	/// <summary>
	/// 演奏を止める
	/// </summary>
	public class Pause : DanceTutorialStep
	{
		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			return _ => manager.PauseDance();
		}
	}

	/// <summary>
	/// 演奏を再開する
	/// </summary>
	public class Resume : DanceTutorialStep
	{
		[SerializeField]
		public bool countDown;

		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			// The countDown flag set on the asset is read each time the step runs.
			return _ => manager.ResumeDance(countDown);
		}
	}

	/// <summary>
	/// ダイアログ
	/// </summary>
	public class CharaMessage : DanceTutorialStep
	{
		[SerializeField]
		public int charaId;
		[SerializeField]
		public string okLabel;
		[SerializeField]
		public string cancelLabel;
		[SerializeField]
		public int faceId;
		/// <summary>
		/// okTime and cancelTime default to -1 when the asset does not set them.
		/// </summary>
		[SerializeField]
		public float okTime = -1;
		[SerializeField]
		public float cancelTime = -1;
		[SerializeField]
		public string okJumpLabel;
		[SerializeField]
		public string cancelJumpLabel;
		[SerializeField]
		public float delay;

		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			// Passes the whole step, so the manager reads charaId, faceId, the labels, times, jump
			// labels and delay itself.
			return _ => manager.CharacterMessage(this);
		}
	}

	/// <summary>
	/// メッセージを非表示にする
	/// </summary>
	public class HideMessage : DanceTutorialStep
	{
		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			return _ => manager.HideMessage();
		}
	}

	/// <summary>
	/// ナビゲーション用ダイアログ
	/// </summary>
	public class NaviDialog : DanceTutorialStep
	{
		[SerializeField]
		public bool alwaysShowButton;

		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			// Uses the base id together with this step's alwaysShowButton flag.
			return _ => manager.NaviDialog(id, alwaysShowButton);
		}
	}

	/// <summary>
	/// ダイアログ
	/// </summary>
	public class ConfirmDialog : DanceTutorialStep
	{
		[SerializeField]
		public string title;
		[SerializeField]
		public string message;
		[SerializeField]
		public string okLabel;
		[SerializeField]
		public string cancelLabel;
		[SerializeField]
		public int jumpTo;

		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			// Only title, message and the two labels reach the manager; jumpTo stays on the asset.
			return _ => manager.ConfirmDialog(title, message, okLabel, cancelLabel);
		}
	}

	/// <summary>
	/// フェードイン
	/// </summary>
	public class FadeIn : DanceTutorialStep
	{
		[SerializeField]
		public float fadeTime;

		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			// fadeTime comes from the asset and is passed as is.
			return _ => manager.FadeIn(fadeTime);
		}
	}

	/// <summary>
	/// フェードアウト
	/// </summary>
	public class FadeOut : DanceTutorialStep
	{
		[SerializeField]
		public float fadeTime;

		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			return _ => manager.FadeOut(fadeTime);
		}
	}

	/// <summary>
	/// トリック判定を挿入する
	/// </summary>
	public class RivalKillerTrick : DanceTutorialStep
	{
		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			// Takes no settings; the whole trick setup is done by the manager.
			return _ => manager.RivalKillerTrick();
		}
	}

	/// <summary>
	/// トリック判定を挿入する
	/// </summary>
	public class PlayerKillerTrick : DanceTutorialStep
	{
		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			return _ => manager.PlayerKillerTrick();
		}
	}

	/// <summary>
	/// UI を注目させる
	/// </summary>
	public class FocusUI : DanceTutorialStep
	{
		[SerializeField]
		public string id2;
		[SerializeField]
		public bool mask;
		/// <summary>
		/// Unity's serializer does not store nullable structs, so position and rotation are not
		/// saved with the asset and stay null unless set from code.
		/// </summary>
		[SerializeField]
		public Vector2? position;
		[SerializeField]
		public Vector3? rotation;

		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			// Builds a two-element array from the base id and id2; either entry is null when left
			// unset.
			return _ => manager.FocusUI(new string[] { id, id2 }, mask, position, rotation);
		}
	}

	/// <summary>
	/// 再生位置を設定する
	/// </summary>
	public class SetMusicTime : DanceTutorialStep
	{
		[SerializeField]
		public float musicTime;

		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			return _ => manager.SetMusicTime(time);
		}
	}

	/// <summary>
	/// 再生をポーズする
	/// </summary>
	public class PauseOpening : DanceTutorialStep
	{
		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			// Opening and ending each have their own pause and resume steps, separate from Pause
			// and Resume, which act on the dance.
			return _ => manager.PauseOpening();
		}
	}

	/// <summary>
	/// 再生を開始する
	/// </summary>
	public class ResumeOpening : DanceTutorialStep
	{
		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			return _ => manager.ResumeOpening();
		}
	}

	/// <summary>
	/// 再生をポーズする
	/// </summary>
	public class PauseEnding : DanceTutorialStep
	{
		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			return _ => manager.PauseEnding();
		}
	}

	/// <summary>
	/// 再生を開始する
	/// </summary>
	public class ResumeEnding : DanceTutorialStep
	{
		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			return _ => manager.ResumeEnding();
		}
	}

	/// <summary>
	/// カードを選択する
	/// </summary>
	public class SelectCard : DanceTutorialStep
	{
		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			// Takes no settings; the manager decides which card is chosen.
			return _ => manager.SelectCard();
		}
	}

	/// <summary>
	/// チュートリアルを終了する
	/// </summary>
	public class EndTutorial : DanceTutorialStep
	{
		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			return _ => manager.EndTutorial();
		}
	}

	/// <summary>
	/// チュートリアル内の進捗状況を更新する
	/// </summary>
	public class CheckPoint : DanceTutorialStep
	{
		[SerializeField]
		public int progress;

		public override Func<Unit, IObservable<Unit>> MakeStep(TutorialManager manager)
		{
			// Hands the asset's progress value to the manager when the step runs.
			return _ => manager.UpdateProgress(progress);
		}
	}
}
