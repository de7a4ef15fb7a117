/*
 * Gives the game's response to each kind of network error by attaching static methods to
 * NetworkErrorHandler's events. Most handlers open a default dialog, call nextStepEvent once it
 * has opened, and on dismissal return to the title scene unless that scene is already loaded. Some
 * cases skip the dialog and only call nextStepEvent: warnings in certain scenes or while
 * SuppressDefaultWarning is set, critical errors during a title-screen download, and other-level
 * errors except code 91. Initialize must run before errors reach these methods, and Release
 * detaches the same methods.
 */
using System;
using ValdeNor.LocalizeText;
using VELBEVEX.Network;
using VELBEVEX.Network.Common;
using ValdeNor.Applilink;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ValdeNor
{
	public static class NetworkErrorHandlers
	{
		/// <summary>
		/// Makes repeated Initialize calls add each handler only once; a delegate added twice to an
		/// event would run twice for each error.
		/// </summary>
		private static bool isInitEnd;

		/// <summary>
		/// Public switch read only by OnWarning; while it is true, warnings skip the dialog and the
		/// caller continues at once.
		/// </summary>
		public static bool SuppressDefaultWarning = false;

		public static void Initialize()
		{
			if (!isInitEnd)
			{
				NetworkErrorHandler.WarningHandler += OnWarning;
				NetworkErrorHandler.CriticalHandler += OnCritical;
				NetworkErrorHandler.OthersHandler += OnOthers;
				NetworkErrorHandler.ClientUpdateHandler += OnClientUpdate;
				NetworkErrorHandler.MaintenanceHandler += OnMaintenance;
				NetworkErrorHandler.BanHandler += OnBan;
				NetworkErrorHandler.InquiryHandler += OnInquiry;
				NetworkErrorHandler.BreakSharedKeyHandler += OnBreakSharedKey;
				NetworkErrorHandler.AccountNotFoundHandler += OnAccountNotFound;
				isInitEnd = true;
			}
		}

		public static void Release()
		{
			NetworkErrorHandler.WarningHandler -= OnWarning;
			NetworkErrorHandler.CriticalHandler -= OnCritical;
			NetworkErrorHandler.OthersHandler -= OnOthers;
			NetworkErrorHandler.ClientUpdateHandler -= OnClientUpdate;
			NetworkErrorHandler.MaintenanceHandler -= OnMaintenance;
			NetworkErrorHandler.BanHandler -= OnBan;
			NetworkErrorHandler.InquiryHandler -= OnInquiry;
			NetworkErrorHandler.BreakSharedKeyHandler -= OnBreakSharedKey;
			NetworkErrorHandler.AccountNotFoundHandler -= OnAccountNotFound;
		}

		private static void OnWarning(CommandBase command, NetworkException exception, Action nextStepEvent, Action interruptEvent)
		{
			// In these cases the warning is passed over, and the caller continues without a dialog
			// and without a scene change.
			if (SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.DanceBattleResult) || SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.MusicSelect) || (object)command is TutorialNameEntry || SuppressDefaultWarning)
			{
				nextStepEvent?.Invoke();
				return;
			}
			UI.PopupDialog popupDialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
			string message = exception.Message;
			// This is subscribed before Open, so the caller's next step runs as soon as the dialog
			// is shown rather than when it is dismissed.
			popupDialog.OnOpen.Subscribe(delegate
			{
				nextStepEvent?.Invoke();
			});
			// An empty server message falls back to the localized not-connected text.
			if (string.IsNullOrEmpty(message))
			{
				message = LocalizeTextManager.GetText(TextType.NetworkError.NotConnected);
			}
			popupDialog.Open("Network Error", message, LocalizeTextManager.GetText(TextType.Common.Close)).Subscribe(delegate
			{
				// Closing returns to the title unless the title scene is already present, so the
				// title is not loaded a second time.
				if (!SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.Title))
				{
					Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ExceptionallyBackToTitle();
				}
			});
		}

		private static void OnCritical(CommandBase command, NetworkException exception, Action nextStepEvent, Action interruptEvent)
		{
			// While the title scene is downloading, critical errors are passed over and the caller
			// continues.
			if (SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.Title) && Game.Require.DontDestroy<Download.DownloadManager>.Instance.IsDownloading)
			{
				nextStepEvent?.Invoke();
				return;
			}
			UI.PopupDialog popupDialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
			string message = exception.Message;
			popupDialog.OnOpen.Subscribe(delegate
			{
				nextStepEvent?.Invoke();
			});
			if (string.IsNullOrEmpty(message))
			{
				message = LocalizeTextManager.GetText(TextType.NetworkError.NotConnected);
			}
			popupDialog.Open("Network Error", message, LocalizeTextManager.GetText(TextType.Common.Close)).Subscribe(delegate
			{
				if (!SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.Title))
				{
					Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ExceptionallyBackToTitle();
				}
			});
		}

		private static void OnOthers(CommandBase command, NetworkException exception, Action nextStepEvent, Action interruptEvent)
		{
			// Only level Others with code 91 shows a dialog, with the server message and an empty
			// title. Dismissing it goes back to the title with no check for the title scene, and
			// every other code continues silently.
			if (exception.ErrorLevel == ErrorLevel.Others && exception.ErrorCode == 91)
			{
				UI.PopupDialog popupDialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
				popupDialog.OnOpen.Subscribe(delegate
				{
					nextStepEvent?.Invoke();
				});
				popupDialog.Open(string.Empty, exception.Message, LocalizeTextManager.GetText(TextType.Common.OK)).Subscribe(delegate
				{
					Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ExceptionallyBackToTitle();
				});
			}
			else
			{
				nextStepEvent?.Invoke();
			}
		}

		private static void OnClientUpdate(CommandBase command, NetworkException exception, Action nextStepEvent, Action interruptEvent)
		{
			UI.PopupDialog popupDialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
			popupDialog.OnOpen.Subscribe(delegate
			{
				nextStepEvent?.Invoke();
			});
			// The button opens the update URL carried in the command's response; this path has no
			// scene change.
			popupDialog.Open(LocalizeTextManager.GetText(TextType.NetworkError.ClientUpdateTitle), exception.Message, LocalizeTextManager.GetText(TextType.Common.Update)).Subscribe(delegate
			{
				Application.OpenURL(command.ResponseBase.Data.UrlUpdate);
			});
		}

		private static void OnMaintenance(CommandBase command, NetworkException exception, Action nextStepEvent, Action interruptEvent)
		{
			UI.PopupDialog popupDialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
			popupDialog.OnOpen.Subscribe(delegate
			{
				nextStepEvent?.Invoke();
			});
			// A player with no stored id gets a plain notice, and one with an id gets the notice
			// plus a recommendation.
			if (string.IsNullOrEmpty(User.UserMaster.UserSaveData.PlayerId))
			{
				ShowMaintenanceDialog(popupDialog, exception.Message);
			}
			else
			{
				ShowMaintenanceDialogWithRecommend(popupDialog, exception.Message);
			}
		}

		private static void ShowMaintenanceDialog(UI.PopupDialog dialog, string message)
		{
			string yesMessage = LocalizeTextManager.GetText(TextType.Common.OK);
			// Runs on OK and follows the same return-to-title rule as the other handlers.
			Action onNext = delegate
			{
				if (!SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.Title))
				{
					Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ExceptionallyBackToTitle();
				}
			};
			dialog.OpenYes(string.Empty, message, yesMessage).Subscribe(delegate
			{
				onNext();
			});
		}

		private static void ShowMaintenanceDialogWithRecommend(UI.PopupDialog dialog, string message)
		{
			string yesMessage = LocalizeTextManager.GetText(TextType.Common.Open);
			string noMessage = LocalizeTextManager.GetText(TextType.Common.Cancel);
			// The recommendation prefab is instantiated before the dialog opens, and it stays
			// alive until onNext destroys it.
			GameObject original = Resources.Load<GameObject>("ApplilinkRecommend3");
			GameObject go = Object.Instantiate(original);
			CustomApplilinkListener listener = go.GetComponent<CustomApplilinkListener>();
			// The recommendation text is appended after a blank line.
			message = message + "\n\n" + LocalizeTextManager.GetText(TextType.Maintenance.Recommend);
			// Reached on refusal, on timeout and when the listener's Open calls back, so go is
			// destroyed on each of those paths.
			Action onNext = delegate
			{
				if (!SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.Title))
				{
					Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ExceptionallyBackToTitle();
				}
				Object.Destroy(go);
			};
			dialog.OpenYesNo(string.Empty, message, yesMessage, noMessage).Subscribe(delegate(int result)
			{
				// A result of 1 takes the recommendation path, and any other value goes straight
				// to onNext. The recommendation path checks each frame until the listener is
				// ready, uses the first ready frame, and gives up after three seconds. The
				// subscription is tied to go, so destroying go stops the checks.
				if (result == 1)
				{
					(from _ in Observable.EveryUpdate()
						where listener.IsReady
						select _).First().Timeout(TimeSpan.FromSeconds(3.0)).Subscribe(delegate
					{
						// Once the listener is ready, onNext waits for the listener's own
						// completion callback.
						listener.Open(delegate
						{
							onNext();
						});
					}, delegate (Exception e)
					{
						// A timeout arrives here as an error, and it skips the listener but still
						// leaves through onNext.
						onNext();
					}).AddTo(go);
				}
				else
				{
					onNext();
				}
			});
		}

		private static void OnBan(CommandBase command, NetworkException exception, Action nextStepEvent, Action interruptEvent)
		{
			// Handled like an unsuppressed warning: the server message or the fallback, a Close
			// button, then a return to the title.
			UI.PopupDialog popupDialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
			string message = exception.Message;
			popupDialog.OnOpen.Subscribe(delegate
			{
				nextStepEvent?.Invoke();
			});
			if (string.IsNullOrEmpty(message))
			{
				message = LocalizeTextManager.GetText(TextType.NetworkError.NotConnected);
			}
			popupDialog.Open("Network Error", message, LocalizeTextManager.GetText(TextType.Common.Close)).Subscribe(delegate
			{
				if (!SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.Title))
				{
					Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ExceptionallyBackToTitle();
				}
			});
		}

		private static void OnInquiry(CommandBase command, NetworkException exception, Action nextStepEvent, Action interruptEvent)
		{
		}

		private static void OnBreakSharedKey(CommandBase command, NetworkException exception, Action nextStepEvent, Action interruptEvent)
		{
			UI.PopupDialog popupDialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
			// The roles are swapped here: the server message becomes the dialog title and the
			// localized critical-error text becomes the body.
			string text = LocalizeTextManager.GetText(TextType.NetworkError.CommonCriticalError);
			popupDialog.OnOpen.Subscribe(delegate
			{
				nextStepEvent?.Invoke();
			});
			string yesMessage = LocalizeTextManager.GetText(TextType.Common.Close);
			popupDialog.Open(exception.Message, text, yesMessage).Subscribe(delegate
			{
				if (!SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.Title))
				{
					Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ExceptionallyBackToTitle();
				}
			});
		}

		private static void OnAccountNotFound(CommandBase command, NetworkException exception, Action nextStepEvent, Action interruptEvent)
		{
			// Uses the same dialog, fallback text and return path as OnBan.
			UI.PopupDialog popupDialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
			string message = exception.Message;
			popupDialog.OnOpen.Subscribe(delegate
			{
				nextStepEvent?.Invoke();
			});
			if (string.IsNullOrEmpty(message))
			{
				message = LocalizeTextManager.GetText(TextType.NetworkError.NotConnected);
			}
			popupDialog.Open("Network Error", message, LocalizeTextManager.GetText(TextType.Common.Close)).Subscribe(delegate
			{
				if (!SceneManage.Scene.SceneUtility.Exists(SceneManage.Scene.Scenes.Title))
				{
					Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ExceptionallyBackToTitle();
				}
			});
		}
	}
}
