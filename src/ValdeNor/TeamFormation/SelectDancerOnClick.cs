/*
 * Dancer click actions numbered 0–4, with None as the zero default.
 */
namespace ValdeNor.TeamFormation
{
    public enum SelectDancerOnClick
    {
        None = 0,
        Card = 1,
        KillerTrick = 2,
        Costume = 3,
        Illust = 4
    }
}
