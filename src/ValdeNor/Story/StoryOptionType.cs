/*
 * Values run 1–11, and each Scenario member is its counterpart plus six (Card 4, CardScenario 10).
 */
namespace ValdeNor.Story
{
	public enum StoryOptionType
	{
		MainStoryChapter = 1,

		KillerTrick = 2,

		SoulLink = 3,

		Card = 4,

		Event = 5,

		Still = 6,

		MainScenario = 7,

		KillerTrickScenario = 8,

		SoulLinkScenario = 9,

		CardScenario = 10,

		EventScenario = 11
	}

}
