// Stand-in for the Google Play Games plugin: a score on a leaderboard.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesScore : IScore
    {
        public PlayGamesScore(string leaderboardID, string userID, long value)
        {
            this.leaderboardID = leaderboardID;
            this.userID = userID;
            this.value = value;
        }

        public string leaderboardID { get; set; }

        public long value { get; set; }

        public string userID { get; private set; }

        public DateTime date
        {
            get { return DateTime.Now; }
        }

        public string formattedValue
        {
            get { return value.ToString(); }
        }

        /// <summary>
        /// Fixed at 1 here; the plugin gives the score's real rank.
        /// </summary>
        public int rank
        {
            get { return 1; }
        }
    }
}
