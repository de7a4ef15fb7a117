using UnityEngine;
using UnityEngine.UI;
using ValdeNor.LocalizeText;

namespace ValdeNor.Menu
{
    /// <summary>
    /// オート券選択ボタンのテキスト
    /// </summary>
    public class AutoTicketButtonText:MonoBehaviour
    {
        /// <summary>
        /// ボタンのテキスト
        /// </summary>
        [SerializeField]
        Text buttonText;

        /// <summary>
        /// 名前テキスト設定
        /// </summary>
        /// <param name="textType">表示するテキストの種類</param>
        public void Init(TextType.TeamSelect textType)
        {
            // ボタンテキスト設定
            buttonText.text = LocalizeTextManager.GetText(textType);
        }
    }
}
