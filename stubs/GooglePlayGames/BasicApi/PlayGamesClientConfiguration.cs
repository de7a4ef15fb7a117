// Stand-in for Google Play Games' PlayGamesClientConfiguration (the Google Play Games plugin is not
// available here): the default configuration, as the builder makes it.
namespace GooglePlayGames.BasicApi
{
    /// <summary>How the Play Games client is set up; the game uses the defaults.</summary>
    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();

        private PlayGamesClientConfiguration() { }

        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return DefaultConfiguration;
            }
        }
    }
}
