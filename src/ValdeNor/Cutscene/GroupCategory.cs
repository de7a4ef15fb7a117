/*
 * Fixed string codes, one per cutscene group category, declared as const so referencing code has
 * the values compiled in.
 */
namespace ValdeNor.Cutscene
{
    public class GroupCategory
    {
        public const string None   = "";
        public const string Camera = "GGCM";
        public const string Actor  = "GAC";
        public const string Effect = "GEF";
        public const string Fade   = "GFA";
        public const string Field  = "GFD";
        public const string Point  = "GPT";
        public const string Sound  = "GSD";
    }
}
