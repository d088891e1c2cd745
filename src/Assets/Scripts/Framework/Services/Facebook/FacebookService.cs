/*
 * Declares the Facebook operations the game relies on: login, event listeners, and storing and
 * reading scores for the player and friends. The asynchronous calls report through success and
 * failure callbacks instead of return values.
 */
using System;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;

namespace Assets.Scripts.Framework.Services.Facebook
{
    public interface FacebookService
    {
        void Login(Action success, Action failure);
        bool IsLoggedIn();
        void AddListener(FacebookEvent type, Action listener);
        void RemoveListener(FacebookEvent type, Action listener);
        void SetScore(long score, Action success, Action failure);
        void GetMyScore(Action<long> success, Action failure);
        void UpdateFBScore();
        void GetScoredFriends(bool includeMe, Action<ScoredFBUser[]> success, Action failure);
    }
}
