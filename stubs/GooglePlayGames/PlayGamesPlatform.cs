// Stand-in for Google Play Games' PlayGamesPlatform (the Google Play Games plugin and service are
// not available here). Sign-in answers from the environment: GOOGLE_PLAY_GAMES_SIGN_IN set to
// "1" or "true" signs in, as the player GOOGLE_PLAY_GAMES_PLAYER_ID (default "g00000000000000000000");
// anything else fails, as a device without an account does. Achievement reports of a signed-in
// user are recorded in Achievements.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public const string SignInVariable = "GOOGLE_PLAY_GAMES_SIGN_IN";
        public const string PlayerIdVariable = "GOOGLE_PLAY_GAMES_PLAYER_ID";

        private static PlayGamesPlatform instance;

        private readonly PlayGamesLocalUser user;
        private readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            Configuration = configuration;
            user = new PlayGamesLocalUser();
        }

        /// <summary>The platform made by InitializeInstance (or by Activate with the defaults).</summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    InitializeInstance(PlayGamesClientConfiguration.DefaultConfiguration);
                }
                return instance;
            }
        }

        public PlayGamesClientConfiguration Configuration { get; private set; }

        /// <summary>The progress reported for each achievement id (100 is unlocked).</summary>
        public IReadOnlyDictionary<string, double> Achievements { get { return achievements; } }

        public ILocalUser localUser { get { return user; } }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform(configuration);
        }

        /// <summary>Makes Play Games the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void SignOut()
        {
            user.SignOut();
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool success = user.authenticated && !string.IsNullOrEmpty(achievementID);
            if (success)
            {
                double previous;
                achievements[achievementID] = achievements.TryGetValue(achievementID, out previous) ? Math.Max(previous, progress) : progress;
            }
            if (callback != null) callback(success);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Play Games achievements: " + string.Join(", ", achievements.Keys));
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("Play Games leaderboard");
        }

        private class PlayGamesLocalUser : ILocalUser
        {
            public string userName { get; private set; }
            public string id { get; private set; }
            public bool underage { get { return false; } }
            public bool authenticated { get; private set; }

            public PlayGamesLocalUser()
            {
                userName = string.Empty;
                id = string.Empty;
            }

            public void Authenticate(Action<bool> callback)
            {
                string setting = Environment.GetEnvironmentVariable(SignInVariable);
                authenticated = setting == "1" || string.Equals(setting, "true", StringComparison.OrdinalIgnoreCase);
                if (authenticated)
                {
                    string playerId = Environment.GetEnvironmentVariable(PlayerIdVariable);
                    id = string.IsNullOrEmpty(playerId) ? "g00000000000000000000" : playerId;
                    userName = "Player " + id;
                }
                if (callback != null) callback(authenticated);
            }

            public void SignOut()
            {
                authenticated = false;
                id = string.Empty;
                userName = string.Empty;
            }
        }
    }
}
