using UnityEngine;
using UnityEngine.UI;
using ValdeNor.Menu;

namespace ValdeNor.Manager
{
    /// <summary>
    /// 観客属性（アクティブ・スタイリッシュ・エレガント）の割合グラフ
    /// </summary>
    public class AudienceAttributeGraph : MonoBehaviour
    {
        [SerializeField] private Image activeGauge;
        [SerializeField] private Image stylishGauge;
        [SerializeField] private Image elegantGauge;
        [SerializeField] private Text activeText;
        [SerializeField] private Text stylishText;
        [SerializeField] private Text elegantText;

        /// <summary>
        /// Each gauge shows its share of the three values; for example 2, 1 and 1 fill 0.5, 0.25
        /// and 0.25. Without a request (null, or all zero) the gauges are empty.
        /// </summary>
        public void Set(MusicSelect.WorksData.AudienceRequsetData request)
        {
            int active = request != null ? request.Active : 0;
            int stylish = request != null ? request.Stylish : 0;
            int elegant = request != null ? request.Elegant : 0;
            float sum = active + stylish + elegant;

            activeGauge.fillAmount = sum > 0 ? active / sum : 0f;
            stylishGauge.fillAmount = sum > 0 ? stylish / sum : 0f;
            elegantGauge.fillAmount = sum > 0 ? elegant / sum : 0f;

            activeText.text = active.ToString();
            stylishText.text = stylish.ToString();
            elegantText.text = elegant.ToString();
        }
    }
}
