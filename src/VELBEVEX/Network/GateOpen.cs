namespace VELBEVEX.Network
{
    /// <summary>
    /// gate/open: the first request of a start; the server answers maintenance or a forced update
    /// as errors.
    /// </summary>
    public class GateOpen : Command<EmptyResponse, EmptyResponse.BasicData>
    {
    }
}
