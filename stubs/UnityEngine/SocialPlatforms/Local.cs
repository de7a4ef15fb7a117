// Stand-in for UnityEngine.SocialPlatforms.Local, Unity's default social platform (the Unity engine
// is not available here): no service stands behind it, so sign-in fails and reports are refused.
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The platform Social uses until another one is made active.</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser user = new LocalUser();

        public ILocalUser localUser { get { return user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(false);
        }

        public void ShowAchievementsUI() { }

        public void ShowLeaderboardUI() { }

        private class LocalUser : ILocalUser
        {
            public string userName { get { return string.Empty; } }
            public string id { get { return string.Empty; } }
            public bool underage { get { return false; } }
            public bool authenticated { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                if (callback != null) callback(false);
            }
        }
    }
}
