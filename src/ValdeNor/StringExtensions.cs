/*
 * Two null-tolerant string helpers: an emptiness test, and a conversion of the literal two
 * characters backslash and n in data text into real line breaks.
 */
namespace ValdeNor
{
    /// <summary>
    /// 文字列の拡張
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>nullか空文字ならtrue</summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>データ中の改行記号(\n)を改行にする</summary>
        public static string FormatNewLine(this string value)
        {
            return value == null ? null : value.Replace("\\n", "\n");
        }
    }
}
