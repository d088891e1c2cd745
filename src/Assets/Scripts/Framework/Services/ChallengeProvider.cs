/*
 * Keeps the daily challenge's seed, stored score and in-challenge flag, and notifies score
 * listeners on each save.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services
{
    /// <summary>
    /// The daily challenge: the seed is today's date as yyyyMMdd, the score is kept in the DB.
    /// </summary>
    public class ChallengeProvider : Challenge
    {
        private readonly List<Action<int>> _scoreListeners = new List<Action<int>>();
        /// <summary>
        /// Held in memory only: false at start and never saved.
        /// </summary>
        private bool _isInChallenge;

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public int GetChallengeSeed()
        {
            var today = DateTime.Now;
            // Uses local time, so the seed changes at local midnight. Month × 100 plus day fits in
            // the last four digits, since month ≤ 12 and day ≤ 31.
            return today.Year * 10000 + today.Month * 100 + today.Day;
        }

        public int GetScore()
        {
            return ServiceLocator.GetDB().GetInt(AppDataKey.USER_CHALLENGE_SCORE_KEY, 0);
        }

        public void SetScore(int value)
        {
            // The score is stored as given, even if lower than before, and flushed at once.
            // Listeners then get the new value from a copied list, so they may unsubscribe while
            // being called.
            ServiceLocator.GetDB().SetInt(AppDataKey.USER_CHALLENGE_SCORE_KEY, value, true);

            foreach (var listener in _scoreListeners.ToArray())
            {
                listener(value);
            }
        }

        public void SetIsInChallenge(bool value)
        {
            _isInChallenge = value;
        }

        public bool IsInChallenge()
        {
            return _isInChallenge;
        }

        public void AddScoreListener(Action<int> listener)
        {
            _scoreListeners.Add(listener);
        }

        public void RemoveScoreListener(Action<int> listener)
        {
            _scoreListeners.Remove(listener);
        }
    }
}
