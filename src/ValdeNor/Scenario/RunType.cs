/*
 * Two run modes, with Serial as zero and Parallel as one.
 */
namespace ValdeNor.Scenario
{
    public enum RunType
    {
        Serial = 0,
        Parallel = 1,
    }
}
