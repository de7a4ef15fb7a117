namespace VELBEVEX.Network
{
    /// <summary>
    /// The State of an event mission as the server sends it; the cells sort by it, so a mission to
    /// receive comes first and a received one last.
    /// </summary>
    public enum MissionStatus
    {
        Receive = 1,
        Challenging,
        End
    }
}
