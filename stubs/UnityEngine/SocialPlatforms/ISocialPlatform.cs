// Stand-in for UnityEngine.SocialPlatforms.ISocialPlatform (the Unity engine is not available here).
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A social platform that Social hands its calls to.</summary>
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }
}
