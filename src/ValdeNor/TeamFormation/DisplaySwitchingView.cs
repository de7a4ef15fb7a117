/*
 * Two team formation display modes: Status is 0 and Card is 1.
 */
namespace ValdeNor.TeamFormation
{
    public enum DisplaySwitchingView
    {
        Status = 0,
        Card = 1
    }
}
