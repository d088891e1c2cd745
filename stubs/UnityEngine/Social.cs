// Stand-in for the Unity engine: the social platform interfaces and Social, which hands each call to Social.Active.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string leaderboardID { get; set; }
        long value { get; set; }
        string userID { get; }
        DateTime date { get; }
        string formattedValue { get; }
        int rank { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void Authenticate(ILocalUser user, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new LocalPlatform();

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ShowLeaderboardUI()
        {
            Active.ShowLeaderboardUI();
        }

        // The platform in use until a plugin sets another: a local user that signs in at once.
        private sealed class LocalPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public bool authenticated { get; private set; }
            public string userName => "Local User";
            public string id => "0";

            public void Authenticate(Action<bool> callback)
            {
                Authenticate(this, callback);
            }

            public void Authenticate(ILocalUser user, Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }

            public void ReportProgress(string achievementID, double progress, Action<bool> callback)
            {
                callback?.Invoke(true);
            }

            public void ReportScore(long score, string board, Action<bool> callback)
            {
                callback?.Invoke(true);
            }

            public void ShowLeaderboardUI()
            {
                Console.WriteLine("ShowLeaderboardUI");
            }
        }
    }
}
