using System.Text.RegularExpressions;

namespace ValdeNor.Database
{
    /// <summary>
    /// 入力文字列のチェック
    /// </summary>
    public static class InputStringUtility
    {
        /// <summary>Anything between angle brackets, as rich text reads a tag.</summary>
        private static readonly Regex tagRegex = new Regex("<[^<>]*>");

        /// <summary>
        /// タグが含まれているか. A name holding a rich-text tag such as "&lt;color=red&gt;" would
        /// change how it is drawn, so such input is refused.
        /// </summary>
        public static bool CheckTag(string text)
        {
            return !string.IsNullOrEmpty(text) && tagRegex.IsMatch(text);
        }
    }
}
