/*
 * Mission categories numbered from 1: Daily, Weekly, Dancer and Coach.
 */
namespace ValdeNor.Mission
{
	public enum MissionType
	{
		Daily = 1,
		Weekly,
		Dancer,
		Coach
	}
}
