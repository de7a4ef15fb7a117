/*
 * Event kinds numbered 1 to 3, so no member has the value zero.
 */
namespace ValdeNor.Story
{
	public enum EventType
	{
		Point = 1,

		Ranking = 2,

		Exchange = 3
	}

}
