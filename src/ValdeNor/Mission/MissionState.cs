/*
 * Mission states numbered from 1: Achievement, NotAchieved and Received.
 */
namespace ValdeNor.Mission
{
	public enum MissionState
	{
		Achievement = 1,
		NotAchieved,
		Received
	}
}
