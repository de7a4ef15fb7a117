/*
 * Decides when the rival team fires its killer trick and walks the rival killer trick UI through
 * its animation states. Init creates the UI and registers the rival's trick via SetKillerTrick. It
 * then waits for IsStartRP to turn true, fixes generateTime and stores one of UseStory, UseBooking
 * or UseDefault in canKillerTrick. It then checks that condition on every ElapsedTimeRP tick until
 * ktLimitTime. Play calls PrepareRivalKillerTrick, which sets disableKillerTrick and so ends the
 * watch. A LateUpdate stream then advances the UI from Notification to In to Out to Idle as each
 * clip ends, switching battle states on the way and sharing isGenerate, isBooking and
 * isPlayEndVoice with Play.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using ValdeNor.DanceBattle;
using CommonEnums;
using ValdeNor.User;

namespace ValdeNor.DanceBattle.KillerTrick
{
	/// <summary>
	/// 対戦相手キラトリトリガー
	/// </summary>
	public class RivalKillerTrickTrigger : KillerTrickTrigger
	{
        /// <summary>キラトリ予約画面用</summary>
        [SerializeField]
		private RivalKillerTrickUI prefab = null;

		/// <summary>Killer Trick UI</summary>
		private RivalKillerTrickUI uiAction = null;

		/// <summary>キラトリ生成判定</summary>
		private bool isGenerate = false;

		/// <summary>キラトリ予約の判定</summary>
		private bool isBooking = false;


		/// <summary>
		/// 初期化
		/// </summary>
		public override void Init()
		{
			// When the stage has no rival killer trick, Init returns before uiAction is created
			// and before any subscription is made, so none of the streams below ever run for this
			// object.
			if(!DanceBattleUtility.DanceBattle.StageData.UseRivalKillerTrick)
			{
				Debug.LogWarning("対戦相手がキラトリを使用しないなら問題ない");
				return;
			}

			// インスタンス生成
			uiAction = Instantiate(prefab);
			// The UI must be initialised before the LateUpdate stream below reads its CurrentState
			// and StateInfo; it starts hidden.
			uiAction.Init();
			uiAction.SetActive(false);

			// 対戦相手キラリトの設定（KillerTrickMaster内で）
			SetKillerTrick();

            // Captured by both lambdas: set in the completion callback once the rhythm part
            // starts, then read by the TakeWhile on elapsed time.
            float ktLimitTime = 0f;

			// TakeWhile completes on the first true IsStartRP value, and the Do completion
			// callback fixes timing and condition; ContinueWith then switches to ElapsedTimeRP.
			// Timing example: LimitTime 118 and GenerateTiming 3 give (118 - 28) / 9 * 2 = 20
			// seconds after the tutorial, or (118 - 28) / 10 * 2 = 18 before it, while story
			// battles after the tutorial use forceKillerTrickLimitTime.
			DanceBattleUtility.DanceBattle.IsStartRP
				.TakeWhile(_f => !_f)
				.Do(_f => { }, () =>
				{
					// キラリト設定時間が始まったらキラリト使う
					var killerTrick = KillerTrickMaster.GetRivalKillerTrick();

					//このキラトリを使う時間を決める
					generateTime = User.User.IsTutorialEnd && DanceBattleUtility.DanceBattle.FromStory ? forceKillerTrickLimitTime :
						User.User.IsTutorialEnd ? ((DanceBattleUtility.DanceBattle.LimitTime - 28.0f) / 9.0f) * (killerTrick.GenerateTiming - 1) : 
						((DanceBattleUtility.DanceBattle.LimitTime - 28.0f) / 10.0f) * (killerTrick.GenerateTiming - 1);
                        
					//使用条件を決める
					if (User.User.IsTutorialEnd && DanceBattleUtility.DanceBattle.FromStory)
					{
						// Story battles after the tutorial use UseStory, bookings are honoured
						// only outside auto play, and everything else falls back to UseDefault;
						// the chosen delegate is what CanKillerTrick calls on every tick.
						canKillerTrick = UseStory;
					}
					else if (killerTrick.IsBooking && !DanceBattleUtility.DanceBattle.StageData.IsAutoPlay)
					{						
						// isBooking is only assigned here, and once true it also makes UseDefault
						// return false for the rest of the battle.
						isBooking = killerTrick.IsBooking;
						canKillerTrick = UseBooking;
					}
					else
					{
						canKillerTrick = UseDefault;
					}

                    // The watch window ends 28 seconds before LimitTime; with LimitTime 118 the
                    // check runs while elapsed time is below 90.
                    ktLimitTime = DanceBattleUtility.DanceBattle.LimitTime - 28.0f;
				})
				.ContinueWith(_ => DanceBattleUtility.DanceBattle.ElapsedTimeRP)
                .TakeWhile(_t => ktLimitTime > _t && !disableKillerTrick)
                .Subscribe(_t =>
                {
                    // useKillerTrick is rewritten with the condition's result on each elapsed-time
                    // tick.
                    useKillerTrick = CanKillerTrick();

                    if (useKillerTrick)
                    {
                        // Play sets disableKillerTrick through PrepareRivalKillerTrick, so the
                        // next tick fails TakeWhile and the completion handler skips a second
                        // Play.
                        Play();
                    }
                    else if (DanceBattleMain.CurrentState == DanceBattleState.RivalThinkOnTime)
                    {
                        // Fallback while the rival is thinking: it fires once elapsed time reaches
                        // LimitTime - 28 - sec - 6, e.g. 118 - 28 - 10 - 6 = 74 seconds for a long
                        // trick or 79 for a short one.
                        var sec = DanceBattleUtility.DanceBattle.KillerTrick.IsLong ? 10 : 5;

                        if (_t >= DanceBattleUtility.DanceBattle.LimitTime - 28 - sec - 6)
                        {
                            Play();
                        }
                    }
                }, () =>
                {
                    // Completion comes either from reaching ktLimitTime or from
                    // disableKillerTrick; only the first case plays, so an unused trick is fired
                    // when the window closes.
                    if (!disableKillerTrick)
                    {
                        Play();
                    }
                })
                .AddTo(gameObject);


			// キラトリ演出
			this.LateUpdateAsObservable()
				.Where(_ => uiAction.CurrentState != RivalKillerTrickUI.State.Idle)
				.Subscribe(_ =>
				{
					// 予約対戦
					if (DanceBattleMain.CurrentState == DanceBattleState.BookingPlayerKillerTrickPrepare ||
					   DanceBattleMain.CurrentState == DanceBattleState.BookingRivalKillerTrickPrepare)
					{
						// In either booking prepare state the UI is sent back to Idle once,
						// guarded by IdleAction so OnIdle is not re-entered while it waits, and
						// isGenerate is cleared so the trick can be generated again.
						if (!uiAction.IdleAction)
						{
							uiAction.ChangeState(RivalKillerTrickUI.State.Idle);
							isGenerate = false;
						}

						return;
					}
					else
					{
                        // Steps advance only after the current clip has fully played and the
                        // animator is really in the state named after CurrentState, so frames
                        // still showing the previous state are ignored.
                        if (uiAction.StateInfo.normalizedTime >= 1f &&
                           uiAction.StateInfo.IsName(uiAction.CurrentState.ToString()))
                        {
                            if (uiAction.CurrentState == RivalKillerTrickUI.State.Notification)
                            {
                                uiAction.ChangeState(RivalKillerTrickUI.State.In);

                                // The voice starts 0.2 seconds after In begins and is dropped if
                                // the UI has returned to Idle by then.
                                Observable.Timer(TimeSpan.FromSeconds(0.2f))
                                    .Where(__ => uiAction.CurrentState != RivalKillerTrickUI.State.Idle)
                                    .Subscribe(__ => PlayVoice())
                                    .AddTo(gameObject);
                            }
                            else if (isPlayEndVoice)
                            {
                                // After the voice ends, the first pass through In sets isGenerate
                                // and switches the battle to RivalKillerTrick. Once
                                // IsRivalKillerTrick is false again, the next pass moves on to
                                // Out, or straight to Idle for story battles after the tutorial.
                                if (!isGenerate && !DanceBattleMain.IsRivalKillerTrick && uiAction.CurrentState == RivalKillerTrickUI.State.In)
                                {
                                    isGenerate = true;
                                    DanceBattleUtility.DanceBattle.ChangeState(DanceBattleState.RivalKillerTrick);
                                }
                                else if (isGenerate && !DanceBattleMain.IsRivalKillerTrick && uiAction.CurrentState == RivalKillerTrickUI.State.In)
                                {
                                    if (!DanceBattleUtility.DanceBattle.FromStory || !User.User.IsTutorialEnd)
                                    {
                                        uiAction.ChangeState(RivalKillerTrickUI.State.Out);
                                    }
                                    else
                                    {
                                        uiAction.ChangeState(RivalKillerTrickUI.State.Idle);
                                        isPlayEndVoice = false;
                                    }
                                }
                                else if (!DanceBattleMain.IsRivalKillerTrick && uiAction.CurrentState == RivalKillerTrickUI.State.Out)
                                {
                                    // Out reaches Idle only after the trick state is over;
                                    // clearing isPlayEndVoice stops these branches from running
                                    // again until the flag is next set.
                                    uiAction.ChangeState(RivalKillerTrickUI.State.Idle);
                                    isPlayEndVoice = false;
                                }
                            }
                            
                        }
                        else if (DanceBattleMain.CurrentState == DanceBattleState.PlayerThinkOnTime &&
                            uiAction.StateInfo.normalizedTime >= 0.5f &&
                            uiAction.StateInfo.IsName(RivalKillerTrickUI.State.Notification.ToString()))
                        {
                            // During PlayerThinkOnTime the prepare state is entered halfway
                            // through the Notification clip, before that clip finishes.
                            DanceBattleUtility.DanceBattle.ChangeState(DanceBattleState.RivalKillerTrickPrepare);
                        }
                    }
				})
				.AddTo(gameObject);
		}


        /// <summary> キラトリの使用判定条件 </summary>
        protected override bool CanKillerTrick()
		{
			// Calls whichever of UseStory, UseBooking or UseDefault was stored when the rhythm
			// part started.
			return canKillerTrick();
		}

		/// <summary> 予約キラトリしない時の使用条件</summary>
		private bool UseDefault()
		{
			// Example: with generateTime 20, this turns true on the first check at or after 20
			// seconds while dancing, unless a booking set isBooking.
			return !isBooking && DanceBattleMain.IsDancing && DanceBattleUtility.DanceBattle.ElapsedTime >= generateTime;
		}

		/// <summary> 予約キラトリする時の使用条件 </summary>
		private bool UseBooking()
		{
			return isBooking && DanceBattleMain.CurrentState == DanceBattleState.RivalThinkOnTime;
		}

		/// <summary> ストーリーの使用条件 </summary>
		private bool UseStory()
		{
            // Outside dance phases, a generateTime still in the future is pushed to LimitTime -
            // 28, e.g. 90 for LimitTime 118, the same point at which the watch window closes.
            if (!DanceBattleMain.IsDancing && this.generateTime > DanceBattleUtility.DanceBattle.ElapsedTime)
            {
                generateTime = DanceBattleUtility.DanceBattle.LimitTime - 28;
            }

			return UseDefault();
		}

		/// <summary>
		/// 演出再生
		/// </summary>
		private void Play()
		{
            if (DanceBattleUtility.DanceBattle == null)
			{
				return;
			}

            // A forced rival trick is flagged as used first, so it is marked whichever UI branch
            // runs below.
            if (DanceBattleUtility.DanceBattle.IsForceRivalKillerTrick)
            {
                DanceBattleUtility.DanceBattle.RivalForceKillerTrickData.Used = true;
            }

            //対戦相手のキラトリ準備
            PrepareRivalKillerTrick();

			// Notification plays unless this is auto play with the UI or rival display off. In
			// that case isGenerate is set directly and the battle jumps to RivalKillerTrick,
			// except while BookingPlayerKillerTrickPrepare is pending, which
			// PrepareRivalKillerTrick selects when not dancing.
			if (!DanceBattleUtility.DanceBattle.StageData.IsAutoPlay || 
			   (DanceBattleUtility.DanceBattle.StageData.IsAutoPlay && DanceBattleMain.ShowUI && DanceBattleMain.ShowRival))
			{
				// 作らせ専用
				uiAction.ChangeState(RivalKillerTrickUI.State.Notification);
			}
			else
			{
				// 対戦ではここを踏む (予約対戦が外れていた or 予約対戦を使ってない場合)
				isGenerate = true;

				if(DanceBattleMain.CurrentState != DanceBattleState.BookingPlayerKillerTrickPrepare)
				{
					DanceBattleUtility.DanceBattle.ChangeState(DanceBattleState.RivalKillerTrick);
				}
			}
		}

		/// <summary>
		/// 相手キラトリの設定
		/// </summary>
		private void PrepareRivalKillerTrick()
		{
			// すでに発動しているため、他のキラトリを発動させない
			this.disableKillerTrick = true;

			// disableKillerTrick is set before this null check, so further triggers stop even when
			// no battle is present.
			if (DanceBattleUtility.DanceBattle == null)
			{
				return;
			}

			// While dancing, the battle moves to PlayerThinkOnTime and the UI receives the
			// dancers; otherwise the trick is deferred into BookingPlayerKillerTrickPrepare.
			if (DanceBattleMain.IsDancing)
			{
				// ダンス中ならレート計算開始
				DanceBattleUtility.DanceBattle.ChangeState(DanceBattleState.PlayerThinkOnTime);

				var teamDeck  = DanceBattleUtility.DanceBattle.StageData.RivalTeamDeck;
				// For a pair, the third slot repeats Indexes[0] as filler, and SetDancers hides
				// the third image when IsTrio is false.
				var killerTrick = DanceBattleUtility.DanceBattle.RivalKillerTrick;

				// キラトリUIを更新
				uiAction.SetDancers(killerTrick.KillerTrickID,
									teamDeck.GetCharacterID(killerTrick.Indexes[0]),
									teamDeck.GetCharacterID(killerTrick.Indexes[1]),
									DanceBattleUtility.DanceBattle.RivalKillerTrick.IsTrio ? teamDeck.GetCharacterID(killerTrick.Indexes[2]) : teamDeck.GetCharacterID(killerTrick.Indexes[0]), 
									killerTrick.IsTrio);
			}
			else
			{
				DanceBattleUtility.DanceBattle.ChangeState(DanceBattleState.BookingPlayerKillerTrickPrepare);
			}
		}
		
        private void PlayVoice()
        {
            // The predicate stays true while the UI is not Idle and is passed as the condition
            // argument to the inherited voice routine.
            PlayKillerTrickVoice(TeamID.Rival, () => { return uiAction.CurrentState != RivalKillerTrickUI.State.Idle; });
        }

		/// <summary>
		/// 対戦相手のキラトリの設定（KillerTrickMaster内で）
		/// </summary>
		private void SetKillerTrick()
		{
			var teamDeck = DanceBattleUtility.DanceBattle.StageData.RivalTeamDeck;

			// actorNum comes from KillerTrickMaster for the rival team and sizes the array that
			// SetActorIndexes fills by reference from the generator and partner deck indexes.
			var actorNum = 0;
			var index	 = -1;
			var partnerIndex = -1;

			// キラリトID登録
			var killerTrickID = 0;

			var killerTrick = KillerTrickMaster.GetRivalKillerTrick();

			killerTrickID   = killerTrick.Data.KillerTrick.KillerTrickID;

			// キラリトに登場する人数 (パートナーキラリトの場合は2人 それ以外は1人)
			actorNum = KillerTrickMaster.ActorNum(killerTrickID, TeamID.Rival);

			// キラリトの生成者IDからインデックスを取得
			index = teamDeck.GetCharacterIndex(killerTrick.GeneratorID);
			// キラリトのパートナーIDからインデックスを取得
			partnerIndex = teamDeck.GetCharacterIndex(killerTrick.PartnerID);

			var charaIDs = new int[actorNum];

			KillerTrickMaster.SetActorIndexes(ref charaIDs, actorNum, index, partnerIndex);

			// 対戦相手側が使用するキラトリを設定
			DanceBattleUtility.DanceBattle.RivalKillerTrick.Set(killerTrickID, TeamID.Rival, charaIDs);
		}
	}
}
