using System;
using System.Linq;
using UniRx;
using VELBEVEX.Network;
using ValdeNor.Card;
using ValdeNor.Character;
using ValdeNor.Gacha;
using ValdeNor.LocalizeText;
using ValdeNor.Team;

namespace ValdeNor.User
{
	/// <summary>
	/// ユーザーの通信 (ゲート、登録、ログイン、ユーザー情報、チュートリアル終了) とログイン状態
	/// </summary>
	public static class User
	{
		/// <summary>ログイン済みか</summary>
		public static bool IsLogin { get; private set; }

		/// <summary>チュートリアルを終えているか</summary>
		public static bool IsTutorialEnd { get; set; }

		/// <summary>
		/// ゲートを開く (通信の始まり). With onRetry, a network warning asks whether to retry
		/// and Yes calls onRetry; without it the error goes on to the subscriber.
		/// </summary>
		public static IObservable<VELBEVEX.Network.GateOpen> GateOpen(Action onRetry = null)
		{
			return Request(new VELBEVEX.Network.GateOpen(), onRetry);
		}

		/// <summary>この端末のユーザーを作る</summary>
		public static IObservable<VELBEVEX.Network.UserEntry> UserEntry(Action onRetry = null)
		{
			return Request(new VELBEVEX.Network.UserEntry(), onRetry)
				.Do(_data =>
				{
					UserMaster.UserSaveData.PlayerId = _data.ResponseData.PlayerId;
					UserMaster.UserSaveData.Save();
				});
		}

		/// <summary>ログイン. The answer's tutorial progress tells whether the tutorial is over.</summary>
		public static IObservable<VELBEVEX.Network.UserLogin> UserLogin(Action onRetry = null)
		{
			return Request(new VELBEVEX.Network.UserLogin(), onRetry)
				.Do(_data =>
				{
					UserMaster.UserSaveData.PlayerId = _data.ResponseData.PlayerId;
					UserMaster.UserSaveData.Save();
					IsTutorialEnd = _data.ResponseData.TutorialProgress == (int)TutorialProgressType.Beginning;
					IsLogin = true;
				});
		}

		/// <summary>
		/// ユーザー情報の取得. The answer is handed to what keeps it: characters, cards, teams (the
		/// cards first, since a team reads its cards), items, then the user and the stamina.
		/// </summary>
		public static IObservable<VELBEVEX.Network.UserInfo> UserInfo(Action onRetry = null)
		{
			return Request(new VELBEVEX.Network.UserInfo(), onRetry)
				.Do(_data =>
				{
					var data = _data.ResponseData;
					CharacterManager.Instance.InitSet(data.CharacterList);
					CardManager.Instance.InitSet(data.CardList);
					TeamManager.Instance.InitSet(data.TeamList, data.FavoriteTeamId);
					GachaManager.Instance.SetItem(data.ItemList);
					UserMaster.Init(data);
				});
		}

		/// <summary>チュートリアルを終える (名前を決めて)</summary>
		public static IObservable<VELBEVEX.Network.TutorialEnd> TutorialEnd(string userName)
		{
			return new VELBEVEX.Network.TutorialEnd(userName, com.adjust.sdk.Adjust.getAdid(), IdfvPlugin.GetIdfv())
				.OnRequestAsObservable()
				.Do(_ =>
				{
					IsTutorialEnd = true;
				});
		}

		/// <summary>
		/// 常に使うリソースの読み込み: the illustrations of the favorite team's cards, kept on the
		/// team. A card whose art fails to load is left without it.
		/// </summary>
		public static IObservable<Unit> LoadAsObservableCachedResources()
		{
			var team = TeamManager.Instance.GetFavoriteTeam();
			if (team == null)
			{
				return Observable.ReturnUnit();
			}
			return Observable.WhenAll(team.DancerDataList.Select(dancer => LoadCardIllust(team, dancer)).ToArray());
		}

		/// <summary>チームのカード1枚のイラストを読み込む</summary>
		private static IObservable<Unit> LoadCardIllust(TeamDeck team, DancerData dancer)
		{
			return Observable.Create<Unit>(observer =>
			{
				CardManager.Instance.GetCardResourceData(dancer.CardID, CardResourceType.Default, dancer.GetCardData().IsTeamIllustChanged, data =>
				{
					if (data != null)
					{
						team.SetCardIllustData(dancer.CardID, data);
					}
					observer.OnNext(Unit.Default);
					observer.OnCompleted();
				});
				return Disposable.Empty;
			});
		}

		/// <summary>
		/// 通信. With onRetry the default warning dialog is left out and a warning asks whether to
		/// retry instead: Yes calls onRetry, No goes back to a fresh title. Other errors have shown
		/// their own dialog, so the stream just ends.
		/// </summary>
		private static IObservable<T> Request<T>(T command, Action onRetry) where T : CommandBase
		{
			if (onRetry == null)
			{
				return command.OnRequestAsObservable();
			}
			return Observable.Create<T>(observer =>
				{
					NetworkErrorHandlers.SuppressDefaultWarning = true;
					return command.OnRequestAsObservable()
						.Finally(() => NetworkErrorHandlers.SuppressDefaultWarning = false)
						.Subscribe(observer);
				})
				.Catch<T, Exception>(ex =>
				{
					if (ex is NetworkException && (ex as NetworkException).ErrorLevel == ErrorLevel.Warning)
					{
						var dialog = Game.Require.DontDestroy<PopupManager>.Instance.CreateDefaultDialog();
						dialog.OpenYesNo(string.Empty, LocalizeTextManager.GetText(TextType.NetworkError.Retry), LocalizeTextManager.GetText(TextType.Common.Yes), LocalizeTextManager.GetText(TextType.Common.No))
							.Subscribe(val =>
							{
								// 1 is the Yes answer.
								if (val == 1)
								{
									onRetry();
								}
								else
								{
									Game.Require.DontDestroy<SceneManage.SceneLoader>.Instance.ExceptionallyBackToTitle();
								}
							});
					}
					return Observable.Empty<T>();
				});
		}
	}
}
