/*
 * Keeps the player's best score, stored in the DB under "highscore", and mirrors it to Facebook
 * and the game service. Start loads the stored value and subscribes to Facebook login, and Destroy
 * unsubscribes. Each accepted score goes through UpdateHighScore, which stores the score, posts
 * it, notifies listeners and refreshes the Facebook score when logged in.
 */
using Assets.Scripts.Framework.Services.Facebook;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.HiScore
{
    internal class HSProvider : HighScore, Provider
    {
        private const string HIGH_SCORE_DB_KEY = "highscore";

        private readonly List<Action<long>> _listeners = new List<Action<long>>();

        private long _highScore;

        public HSProvider()
        {
        }

        public void Awake()
        {
        }

        public void Start()
        {
            _highScore = ServiceLocator.GetDB().GetLong(HIGH_SCORE_DB_KEY, 0);

            ServiceLocator.GetFacebook().AddListener(FacebookEvent.LOGGED_IN, OnFacebookLogin);
        }

        public void Destroy()
        {
            ServiceLocator.GetFacebook().RemoveListener(FacebookEvent.LOGGED_IN, OnFacebookLogin);
        }

        public void NewScore(long score)
        {
            // Only a strictly higher score counts. With a best of 500, a score of 500 is ignored
            // and 501 is accepted.
            if (score <= _highScore)
                return;

            UpdateHighScore(score);

            // Both callbacks are empty, so a failed upload is ignored.
            ServiceLocator.GetFacebook().SetScore(_highScore, () => { }, () => { });
        }

        public long GetHighScore()
        {
            return _highScore;
        }

        public void AddListener(Action<long> listener)
        {
            if (!_listeners.Contains(listener))
            {
                _listeners.Add(listener);
            }
        }

        public void RemoveListener(Action<long> listener)
        {
            if (_listeners.Contains(listener))
            {
                _listeners.Remove(listener);
            }
        }

        private void OnFacebookLogin()
        {
            // After login the higher score wins on both sides. A remote 900 against a local 700
            // raises the local best to 900, while a remote 600 pushes the local 700 up to
            // Facebook.
            ServiceLocator.GetFacebook().GetMyScore(score =>
                {
                    if (score > _highScore)
                    {
                        UpdateHighScore(score);
                    }
                    else
                    {
                        ServiceLocator.GetFacebook().SetScore(_highScore, () => { }, () => { });
                    }
                },
                () => { }
            );
        }

        /// <summary>
        /// Every new best passes through here, whether it comes from a game or from Facebook.
        /// </summary>
        private void UpdateHighScore(long score)
        {
            _highScore = score;
            ServiceLocator.GetDB().SetLong(HIGH_SCORE_DB_KEY, _highScore, true);
            ServiceLocator.GetGameService().postScore(score);
            TriggerListeners();
            if (ServiceLocator.GetFacebook().IsLoggedIn())
            {
                ServiceLocator.GetFacebook().UpdateFBScore();
            }
        }

        private void TriggerListeners()
        {
            // Works from a copy, so a listener may remove itself while being called.
            List<Action<long>> temp = new List<Action<long>>();
            temp.AddRange(_listeners);
            for (int i = 0; i < temp.Count; i++)
            {
                temp[i](_highScore);
            }
        }
    }
}
