/*
 * Five static Color values used as channel weights: four each pick one of alpha, red, green or
 * blue, and gray weights red, green and blue a third each.
 */
using UnityEngine;

namespace SoftMasking
{
    public static class MaskChannel
    {
        public static Color alpha = new Color(0, 0, 0, 1);
        public static Color red   = new Color(1, 0, 0, 0);
        public static Color green = new Color(0, 1, 0, 0);
        public static Color blue  = new Color(0, 0, 1, 0);
        public static Color gray  = new Color(1f / 3, 1f / 3, 1f / 3, 0);
    }
}
