/*
 * Fixed string codes, one per kind of cutscene track, as const values compiled into any code that
 * uses them.
 */
namespace ValdeNor.Cutscene
{
    public class TrackCategory
    {
        public const string None      = "";
        public const string Transform = "TTS";
        public const string Camera    = "TCM";
        public const string Actor     = "TAC";
        public const string Effect    = "TEF";
        public const string Color     = "TCL";
        public const string Field     = "TFD";
        public const string Sound     = "TSD";
        public const string Slow      = "TSL";
    }
}
