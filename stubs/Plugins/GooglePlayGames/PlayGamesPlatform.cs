// Stand-in for the Google Play Games plugin: a local player who signs in at once; leaderboard scores and achievements kept in gpgs.json.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private class Store
        {
            public Dictionary<string, long> Leaderboards = new Dictionary<string, long>();
            public Dictionary<string, double> Achievements = new Dictionary<string, double>();
        }

        private static PlayGamesPlatform _instance;

        private readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();
        private string _defaultLeaderboard;

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayGamesPlatform();
                }
                return _instance;
            }
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public void SetDefaultLeaderboardForUI(string leaderboardId)
        {
            _defaultLeaderboard = leaderboardId;
        }

        /// <summary>
        /// A fixed string while signed in, not a token issued by the service.
        /// </summary>
        public string GetToken()
        {
            return _localUser.authenticated ? "local-token" : null;
        }

        public void SignOut()
        {
            _localUser.SignOut();
        }

        public void Authenticate(ILocalUser user, Action<bool> callback)
        {
            user.Authenticate(callback);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!_localUser.authenticated)
            {
                callback(false);
                return;
            }
            var store = Load();
            long best;
            if (!store.Leaderboards.TryGetValue(board, out best) || score > best)
            {
                store.Leaderboards[board] = score;
                Save(store);
            }
            Debug.Log("GPGS: score " + score + " reported to " + board);
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!_localUser.authenticated)
            {
                callback(false);
                return;
            }
            var store = Load();
            double current;
            if (!store.Achievements.TryGetValue(achievementID, out current) || progress > current)
            {
                store.Achievements[achievementID] = progress;
                Save(store);
            }
            Debug.Log("GPGS: achievement " + achievementID + " at " + progress + "%");
            callback(true);
        }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            // Ignores start, rowCount, collection and timeSpan and gives only the stored best
            // score, or 0, where the plugin loads a page of scores from the service.
            long value;
            Load().Leaderboards.TryGetValue(leaderboardId, out value);
            callback(new LeaderboardScoreData
            {
                Id = leaderboardId,
                PlayerScore = new PlayGamesScore(leaderboardId, _localUser.id, value)
            });
        }

        public void ShowLeaderboardUI()
        {
            // Only logs; the plugin opens its leaderboard UI.
            Debug.Log("GPGS: leaderboard shown (" + _defaultLeaderboard + ")");
        }

        private static Store Load()
        {
            var path = StorePath();
            return File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) : new Store();
        }

        private static void Save(Store store)
        {
            File.WriteAllText(StorePath(), JsonConvert.SerializeObject(store));
        }

        private static string StorePath()
        {
            return Path.Combine(Application.persistentDataPath, "gpgs.json");
        }
    }
}
