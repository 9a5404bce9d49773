// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms, .GameCenter): written
// from Unity's documented API. Nobody ever signs in: authentication and reports answer false.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement { }

    internal class LocalUser : ILocalUser
    {
        public bool authenticated { get { return false; } }
        /// <summary>
        /// Always answers false; Unity hands sign-in to the active social platform.
        /// </summary>
        public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public class GameCenterPlatform { }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly SocialPlatforms.ILocalUser user = new SocialPlatforms.LocalUser();
        public static SocialPlatforms.ILocalUser localUser { get { return user; } }
        /// <summary>
        /// Ignores id and progress, reporting false; Unity forwards them to that platform.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
    }
}
