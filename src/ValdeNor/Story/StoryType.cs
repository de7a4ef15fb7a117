/*
 * Story kinds with implicit values, MainStory 0 through EventStory 6.
 */
namespace ValdeNor.Story {
	public enum StoryType {
		MainStory,
		CardStory,
		KillerTrickStory,
		ProgressStory,
		SoulLinkKillerTrickStory,
		SoulLinkStory,
		EventStory,
	}
}
