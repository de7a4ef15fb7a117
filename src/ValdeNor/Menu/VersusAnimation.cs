/*
 * Runs a versus screen. Set starts loading every player and rival card sprite through CardManager
 * and counts finished loads in a captured counter. It polls that counter each frame, and once it
 * reaches the combined image count it shows the location and song names and calls finished once.
 * Active shows the object and waits for the animator's end state, then plays the player voice and
 * the rival voice in turn before calling its callback. Set must run first, because it fills the
 * state hash and both voice names, and every subscription is disposed with the GameObject.
 */
using CRI.Adx2;
using VELBEVEX;
using VELBEVEX.Network.Common;
using ValdeNor.Card;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.Menu
{

    public class VersusAnimation : MonoBehaviour
    {
        [SerializeField] private Image[] playerImages;// プレイヤーイメージ
        [SerializeField] private Image[] rivalImages;// ライバルイメージ
        [SerializeField] private Image locationImage;//ロケ地イメージ
        [SerializeField] private Text fieldName;// ロケ地名
        [SerializeField] private Text worksName;// 楽曲名
        [SerializeField] private Animator animator;// アニメーター
        private const string endState = "VS_VS_EndPosition";
        private const string vsVoiceFormat = "VO_VS_C{0:D3}_{1:D3}";


        /// <summary>
        /// Stays -1 until Set hashes endState; Active compares the animator's layer-0 short name
        /// hash against it.
        /// </summary>
        private int endStateHash = -1;
        private string playerVoice = string.Empty;
        private string rivalVoice = string.Empty;

        public void Set (ValdeNor.Team.DancerData[] playerTeamData, VELBEVEX.Network.Common.RivalTeamData.DancerData[] rivalTeamData, int locationID, string locationName, string worksName, Action finished)
        {
            endStateHash = Animator.StringToHash(endState);

            // Shared by every load callback; the watcher below fires when it equals
            // playerImages.Length + rivalImages.Length, so each team data array must be at least
            // as long as its image array.
            var loadNum = 0;

            // プレイヤーの表情差分キャラ画像
            for (int i = 0; i < this.playerImages.Length; i++)
            {
                // Copied per iteration so each callback writes to its own image slot rather than
                // the final loop value.
                var index = i;
                CardManager.Instance.GetCardResourceData(playerTeamData[i].CardID, CardResourceType.Default, playerTeamData[i].GetCardData().IsTeamIllustChanged, (data) =>
                {
                    playerImages[index].sprite = data.SpriteL;
                    loadNum++;
                });
            }
            // ライバルの画像を表示
            for (int i = 0; i < this.rivalImages.Length; i++)
            {
                var index = i;
                CardManager.Instance.GetCardResourceData(rivalTeamData[i].CardId, CardResourceType.Default, false, (data) =>
                {
                    rivalImages[index].sprite = data.SpriteL;
                    loadNum++;
                });
            }

            // VO 取得
            this.playerVoice = string.Format(vsVoiceFormat, playerTeamData[0].GetCharacterID().GetHashCode(), UnityEngine.Random.Range(1, 5));
            // Both names use the first dancer of each team and a random number from 1 to 4, since
            // the int Range excludes 5, each padded to three digits; for example 12 and 3 give
            // VO_VS_C012_003.
            this.rivalVoice = string.Format(vsVoiceFormat, rivalTeamData[0].CharacterId, UnityEngine.Random.Range(1, 5));

            //// 画像がロード完了しているかを監視
            this.ObserveEveryValueChanged(_ => loadNum)
                .Where(_ => loadNum == this.playerImages.Length + this.rivalImages.Length)
                .Take(1)
                .Subscribe(_ =>
                {
                    // ロケ地名を表示
                    this.fieldName.text = locationName;
                    // 楽曲名を表示
                    this.worksName.text = worksName;
                    // ロード完了を通知
                    finished?.Invoke();
                }).AddTo(this.gameObject);
        }

        // VS演出を実行
        public void Active (Action callBack)
        {
            this.gameObject.SetActive(true);

            // 終了ステートに到達するまで待つ
            this.UpdateAsObservable()
                .TakeWhile(_ => this.animator.GetCurrentAnimatorStateInfo(0).shortNameHash != this.endStateHash)
                .Subscribe(_ => { }, () =>
                {
                    // VOは最後まで再生する
                    var playInfo = SoundUtility.PlayVoice(this.playerVoice);
                    // playInfo is captured, so after Do replaces it with the rival playback, the
                    // second Where waits for that voice to be Removed before the callback runs.
                    this.UpdateAsObservable()
                        .Where(_ => SoundManager.GetStatus(playInfo) == CriAtomExPlayback.Status.Removed)
                        .Take(1)
                        .Do(_ => playInfo = SoundUtility.PlayVoice(this.rivalVoice))
                        .ContinueWith(this.UpdateAsObservable())
                        .Where(_ => SoundManager.GetStatus(playInfo) == CriAtomExPlayback.Status.Removed)
                        .Take(1)
                        .Subscribe(_ => callBack?.Invoke()).AddTo(this.gameObject);
                }).AddTo(this.gameObject);
        }

        /// <summary>
        /// 背景画像のロケ地画像を設定する
        /// </summary>
        public void SetBGSprites (Sprite sprite)
        {
            // A null sprite only makes the image transparent and leaves the previous sprite
            // assigned.
            if (sprite == null)
            {
                locationImage.color = Color.clear;
            }
            else
            {
                this.locationImage.sprite = sprite;
                this.locationImage.color = Color.white;
            }
        }
    }
}
