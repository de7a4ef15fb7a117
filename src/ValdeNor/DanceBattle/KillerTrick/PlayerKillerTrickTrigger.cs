using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.DanceBattle.KillerTrick
{
    /// <summary>
    /// プレイヤーキラトリトリガー(ダンサーのアイコンをタップして発動する。オートプレイとストーリーは時間で発動)
    /// </summary>
    public class PlayerKillerTrickTrigger : KillerTrickTrigger
    {
        /// <summary>キラトリ相方選択UI</summary>
        [SerializeField]
        private KillerTrickSelectPartner selectPartner = null;

        /// <summary>ダンサーごとのキラトリアイコン(デッキの並び順。タップ用のButtonを同じオブジェクトに持つ)</summary>
        [SerializeField]
        private TriggerAnimController[] icons = new TriggerAnimController[3];

        /// <summary>相手が考える時間(相手が予約キラトリで割り込める時間、バトルの経過時間で秒)</summary>
        [SerializeField]
        private float rivalThinkTime = 0.5f;

        /// <summary>キラトリを使える締め切り(曲の終わりからの秒)</summary>
        private const float limitSecsFromEnd = 28.0f;

        /// <summary>アイコンを表示するか(チュートリアルで切り替える)</summary>
        private bool isShowIcons = true;

        /// <summary>タップされたダンサーの位置(-1はタップなし)</summary>
        private int tappedIndex = -1;

        /// <summary>キラトリ成立者の位置</summary>
        private int generatorIndex = -1;

        /// <summary>メインパートナーの位置(-1は相方選択UIで決める)</summary>
        private int mainPartnerIndex = -1;

        /// <summary>締め切りの時間</summary>
        private float ktLimitTime = 0f;

        /// <summary>
        /// キラトリアイコンを表示するかどうかを設定する
        /// </summary>
        /// <param name="defaultShow">表示するかどうか</param>
        public void ShowPlayerKillerTrickIcons(bool defaultShow)
        {
            // Only the flag is stored; the icons follow it on the next frame, even before Init.
            isShowIcons = defaultShow;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init()
        {
            var battle = DanceBattleUtility.DanceBattle;
            var actors = battle.StageData.PlayerTeamDeck.Actors;

            selectPartner.Init(actors);
            selectPartner.gameObject.SetActive(false);

            // Icon i belongs to deck position i, so a tap on it names that dancer as the
            // generator.
            for (int i = 0; i < icons.Length && i < actors.Length; i++)
            {
                int index = i;
                icons[i].Init(actors[i].CardData.Attribute);

                var button = icons[i].GetComponent<Button>();
                if (button != null)
                {
                    button.OnClickAsObservable()
                        .Subscribe(_ => OnTapIcon(index))
                        .AddTo(gameObject);
                }
            }

            // アイコンの表示切り替え
            this.ObserveEveryValueChanged(_ => IsShowIcons())
                .Subscribe(show =>
                {
                    foreach (var icon in icons)
                    {
                        icon.gameObject.SetActive(show);
                    }
                })
                .AddTo(gameObject);

            // Set up once, when the music starts: the deadline, and the time and condition of an
            // automatic killer trick.
            battle.IsStartRP
                .TakeWhile(_f => !_f)
                .Do(_f => { }, () =>
                {
                    ktLimitTime = battle.LimitTime - limitSecsFromEnd;

                    if (battle.IsForcePlayerKillerTrick)
                    {
                        // ストーリー: 決められたダンサーが決められた時間に発動する
                        generateTime = forceKillerTrickLimitTime;
                        generatorIndex = battle.StageData.PlayerTeamDeck.GetCharacterIndex(battle.PlayerForceKillerTrickData.CharacterID);
                        canKillerTrick = UseAuto;
                    }
                    else if (battle.StageData.IsAutoPlay)
                    {
                        // The auto-play timing divides the usable window into nine steps, as the
                        // rival's does; GenerateTiming 1 fires at the start.
                        var autoPlayInfo = battle.StageData.AutoPlayInfo;
                        if (DanceBattleMain.UseKillerTrick && autoPlayInfo != null && autoPlayInfo.GeneratorId > 0)
                        {
                            generateTime = (ktLimitTime / 9.0f) * (autoPlayInfo.GenerateTiming - 1);
                            generatorIndex = battle.StageData.PlayerTeamDeck.GetCharacterIndex((CommonEnums.CharacterID)autoPlayInfo.GeneratorId);
                            mainPartnerIndex = autoPlayInfo.MainPartnerId > 0 ?
                                battle.StageData.PlayerTeamDeck.GetCharacterIndex((CommonEnums.CharacterID)autoPlayInfo.MainPartnerId) : -1;
                            canKillerTrick = UseAuto;
                        }
                        else
                        {
                            disableKillerTrick = true;
                        }
                    }
                    else
                    {
                        canKillerTrick = UseTap;
                    }
                })
                // Each frame, so that a tap counts while the tutorial holds the dance paused.
                .ContinueWith(_ => this.UpdateAsObservable().Select(__ => battle.ElapsedTime))
                .TakeWhile(_t => ktLimitTime > _t && !disableKillerTrick)
                .Subscribe(_t =>
                {
                    useKillerTrick = CanKillerTrick();

                    if (useKillerTrick)
                    {
                        Play();
                    }
                }, () =>
                {
                    // 締め切りを過ぎたらタップを受け付けない
                    tappedIndex = -1;
                })
                .AddTo(gameObject);
        }

        /// <summary> キラトリの使用判定条件 </summary>
        protected override bool CanKillerTrick()
        {
            // The partner select UI must have its sprites before a killer trick can start.
            return selectPartner.IsInit && canKillerTrick();
        }

        /// <summary> タップで発動する時の使用条件(ダンス中、または相手のキラトリ予告中なら予約) </summary>
        private bool UseTap()
        {
            return tappedIndex >= 0 && CanBookOrDance();
        }

        /// <summary> 時間で発動する時の使用条件 </summary>
        private bool UseAuto()
        {
            return DanceBattleMain.IsDancing && DanceBattleUtility.DanceBattle.ElapsedTime >= generateTime && generatorIndex >= 0;
        }

        /// <summary>
        /// ダンス中か、相手のキラトリ予告中(予約できる)か
        /// </summary>
        private bool CanBookOrDance()
        {
            return DanceBattleMain.IsDancing || DanceBattleMain.CurrentState == DanceBattleState.PlayerThinkOnTime;
        }

        /// <summary>
        /// アイコンを表示するか
        /// </summary>
        private bool IsShowIcons()
        {
            var battle = DanceBattleUtility.DanceBattle;
            return battle != null && isShowIcons && DanceBattleMain.ShowUI && battle.IsStartRP.Value &&
                !disableKillerTrick && ktLimitTime > battle.ElapsedTime && CanBookOrDance();
        }

        /// <summary>
        /// アイコンがタップされた
        /// </summary>
        /// <param name="index">タップされたダンサーの位置</param>
        private void OnTapIcon(int index)
        {
            // Taps count only in manual play, while the icons are shown; the next elapsed-time
            // tick starts the killer trick.
            if (DanceBattleUtility.DanceBattle.StageData.IsAutoPlay || !IsShowIcons())
            {
                return;
            }

            tappedIndex = index;
            generatorIndex = index;
            mainPartnerIndex = -1;
        }

        /// <summary>
        /// キラトリ発動
        /// </summary>
        private void Play()
        {
            var battle = DanceBattleUtility.DanceBattle;
            if (battle == null)
            {
                return;
            }

            // すでに発動しているため、他のキラトリを発動させない
            disableKillerTrick = true;
            tappedIndex = -1;

            if (battle.IsForcePlayerKillerTrick)
            {
                battle.PlayerForceKillerTrickData.Used = true;
            }

            var killerTrickID = battle.StageData.PlayerTeamDeck.Actors.First(actor => actor.Index == generatorIndex).KillerTrickID;

            // The tutorial's tap on the icon it focused lets the held dance go on.
            if (!User.User.IsTutorialEnd && Game.Require.DontDestroy<Tutorial.TutorialManager>.Instance.IsPauseDance)
            {
                Game.Require.DontDestroy<Tutorial.TutorialManager>.Instance.ResumeDance(false);
            }

            if (DanceBattleMain.IsDancing)
            {
                // The rival thinks first: a rival with a booking killer trick cuts in during this
                // time and the battle goes to BookingPlayerKillerTrickPrepare instead.
                battle.ChangeState(DanceBattleState.RivalThinkOnTime);

                float start = battle.ElapsedTime;
                battle.ElapsedTimeRP
                    .Where(_t => _t - start >= rivalThinkTime || DanceBattleMain.CurrentState != DanceBattleState.RivalThinkOnTime)
                    .Take(1)
                    .Subscribe(_ =>
                    {
                        if (DanceBattleMain.CurrentState == DanceBattleState.RivalThinkOnTime)
                        {
                            battle.ChangeState(DanceBattleState.PlayerKillerTrickPrepare);
                        }
                        SelectPartner(killerTrickID);
                    })
                    .AddTo(gameObject);
            }
            else
            {
                // 相手のキラトリ予告中なので予約する
                battle.ChangeState(DanceBattleState.BookingRivalKillerTrickPrepare);
                SelectPartner(killerTrickID);
            }
        }

        /// <summary>
        /// 相方選択の演出を始める(決まったら発動ボイスを鳴らす)
        /// </summary>
        private void SelectPartner(int killerTrickID)
        {
            selectPartner.Set(killerTrickID, generatorIndex, mainPartnerIndex);
            selectPartner.PlayCutinAnimation(() =>
            {
                PlayKillerTrickVoice(TeamID.Player, () => DanceBattleMain.IsPlayerKillerTrickPrepareOrDoing);
            });
        }
    }
}
