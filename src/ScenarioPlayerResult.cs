/// <summary>
/// Result of a scenario run, set at construction: a Type tag and an optional payload, null by
/// default.
/// </summary>
public class ScenarioPlayerResult
{
    public enum Type
    {
        Finsished = 0,
        DanceBattle = 1,
    }

    public ScenarioPlayerResult(Type type, object value = null)
    {
        ResultType = type;
        ResultValue = value;
    }

    public Type ResultType { get; private set; }
    public object ResultValue { get; private set; }
}
