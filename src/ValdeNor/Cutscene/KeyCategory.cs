/*
 * Fixed two-letter string codes, one for each kind of timeline key: transforms, camera animation
 * and properties, post-processing, actor animation and expression details, colors, effects, field,
 * sound and slow motion. Because they are const, any code that reads them has the values copied in
 * at compile time and must be rebuilt if one changes.
 */
namespace ValdeNor.Cutscene
{
    public class KeyCategory
    {
        public const string Transform       = "TS";
        public const string CameraAnimation = "CA";
        public const string CameraProperty  = "CP";
        public const string Postprocessing  = "CE";
        public const string ActorAnimation  = "AA";
        public const string ActorFacial     = "AF";
        public const string ActorEye        = "AL";
        public const string ActorCheek      = "AC";
        public const string ActorEffect     = "AE";
        public const string ActorInteract   = "AI";
        public const string ActorWeapon     = "AW";
        public const string Color           = "CL";
        public const string Effect          = "EF";
        public const string Field           = "FL";
        public const string Sound           = "SD";
        public const string Slow            = "SL";
    }
}
