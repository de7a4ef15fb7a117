/*
 * Display contract for scenario message text; slot defaults to zero.
 */
namespace ValdeNor.Scenario
{
    public interface IScenarioMessageView
    {
        void ShowMessage(string message, int slot = 0);
    }
}
