/*
 * Represents one selectable errand in the list. Initialize stores its id, cost and time, writes
 * them into the texts and hooks the Toggle so that IsToggleOn and the selection mark follow it.
 * Errand reads ErrandId, Cost and IsToggleOn, and calls SetToggleOff when returning to member
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ValdeNor.UI
{
    /// <summary>
    /// お使いセルのクラス
    /// </summary>
    public class ErrandCell : MonoBehaviour
    {
        #region インスペクタからセットされる変数たち

        /// <summary>
        /// タイトルテキスト
        /// </summary>
        [SerializeField]
        private Text titleText = default;

        /// <summary>
        /// 行動値消費数テキスト
        /// </summary>
        [SerializeField]
        private Text costText = default;

        /// <summary>
        /// 所要時間テキスト
        /// </summary>
        [SerializeField]
        private Text timeText = default;

        /// <summary>
        /// 選択トグル
        /// </summary>
        [SerializeField]
        private Toggle toggle = default;

        /// <summary>
        /// 選択中ランドマーク
        /// </summary>
        [SerializeField]
        private GameObject selectLandmark = default;

        #endregion

        #region プロパティ

        /// <summary>
        /// 紐づいたお使いのID
        /// </summary>
        public int ErrandId { get; private set; }

        /// <summary>
        /// コスト
        /// </summary>
        public int Cost { get; private set; }

        /// <summary>
        /// 実行に必要な時間
        /// </summary>
        public int TimeRequired { get; private set; }

        /// <summary>
        /// 選択されているかどうか
        /// </summary>
        public bool IsToggleOn { get; private set; }

        #endregion

        /// <summary>
        /// 選択トグルをOffにする
        /// </summary>
        public void SetToggleOff()
        {
            // Only the mirrored flag and the mark are cleared; the Toggle component's own isOn is
            // left as it is.
            selectLandmark.SetActive(false);
            IsToggleOn = false;
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize(int id, string title, int costNum, int time)
        {
            //ID紐づけ
            ErrandId = id;

            //数値をセットしておく
            Cost = costNum;
            TimeRequired = time;

            //各テキストをセットする
            titleText.text = title;
            costText.text = costNum.ToString();
            timeText.text = time.ToString();
            // This listener is the only place IsToggleOn becomes true. Each call to Initialize
            // adds another listener, so calling it twice would run the update twice.
            toggle.onValueChanged.AddListener(isOn => { IsToggleOn = isOn; selectLandmark.SetActive(isOn); });
        }
    }
}
