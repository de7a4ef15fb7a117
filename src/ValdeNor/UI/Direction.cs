/*
 * Layout axis, where Horizontal is 0 and Vertical is 1.
 */
namespace ValdeNor.UI {
    public enum Direction {
        /// <summary>左右(横)方向</summary>
        Horizontal = 0,
        /// <summary>上下(縦)方向</summary>
        Vertical = 1,
    }
}
