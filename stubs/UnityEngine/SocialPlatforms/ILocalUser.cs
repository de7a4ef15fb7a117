// Stand-in for UnityEngine.SocialPlatforms.ILocalUser (the Unity engine is not available here).
using System;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The user signed in (or not) on the active social platform.</summary>
    public interface ILocalUser
    {
        string userName { get; }
        string id { get; }
        bool underage { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
