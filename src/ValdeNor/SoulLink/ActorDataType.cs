/*
 * Three actor data kinds numbered 0 to 2, with Default as zero.
 */
namespace ValdeNor.SoulLink
{
    public enum ActorDataType
    {
        Default   = 0,
        ItemGet     = 1,
        ItemPresent = 2
    }
}
