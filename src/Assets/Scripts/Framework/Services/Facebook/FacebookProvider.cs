/*
 * Implements FacebookService over FB: login with a fixed permission set, score posting and
 * reading, a friends score list, and two listener lists. A login counts only when every requested
 * permission is granted. LOGGED_IN listeners run after the login's success callback. SCORE_UPDATE
 * listeners run after each successful score post and on any UpdateFBScore call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;
using Assets.Scripts.Framework.Services.Facebook.Requests;
using Facebook;
using Facebook.MiniJSON;

namespace Assets.Scripts.Framework.Services.Facebook
{
    public class FacebookProvider : FacebookService, Provider
    {
        /// <summary>
        /// Joined with commas for the login request; each one must appear in the granted list for
        /// the login to count.
        /// </summary>
        private static readonly string[] PERMISSIONS = {"public_profile", "user_friends", "publish_actions"};

        /// <summary>
        /// Both event lists exist from construction, so AddListener, RemoveListener and
        /// TriggerListeners never miss a key.
        /// </summary>
        private readonly Dictionary<FacebookEvent, List<Action>> _listeners = new Dictionary<FacebookEvent, List<Action>>
        {
            {FacebookEvent.LOGGED_IN, new List<Action>()},
            {FacebookEvent.SCORE_UPDATE, new List<Action>()}
        };

        public void Awake()
        {
        }

        public void Start()
        {
            // The init callback is empty, and nothing here waits for init to finish.
            FB.Init(() => { });
        }

        public void Destroy()
        {
        }

        public void Login(Action success, Action failure)
        {
            FB.Login(string.Join(",", PERMISSIONS), result =>
            {
                // A login error, or a session that is not logged in, ends in failure before any
                // permission check.
                if (result.Error != null || !FB.IsLoggedIn)
                {
                    failure();
                    return;
                }
                // When the permission check fails or not every permission is granted, the session
                // is logged out before failure runs, so a partly granted login is not kept.
                Action refused = () =>
                {
                    FB.Logout();
                    failure();
                };
                new Permissions(granted =>
                {
                    if (PERMISSIONS.All(granted.Contains))
                    {
                        success();
                        TriggerListeners(FacebookEvent.LOGGED_IN);
                    }
                    else
                    {
                        refused();
                    }
                }, refused);
            });
        }

        public bool IsLoggedIn()
        {
            return FB.IsLoggedIn;
        }

        public void AddListener(FacebookEvent type, Action listener)
        {
            _listeners[type].Add(listener);
        }

        public void RemoveListener(FacebookEvent type, Action listener)
        {
            _listeners[type].Remove(listener);
        }

        public void SetScore(long score, Action success, Action failure)
        {
            // Without a session, failure runs at once and no request is sent.
            if (!FB.IsLoggedIn)
            {
                failure();
                return;
            }
            FB.API("/me/scores", HttpMethod.POST, result =>
            {
                if (result.Error != null)
                {
                    failure();
                    return;
                }
                // success runs before the SCORE_UPDATE listeners are told.
                success();
                UpdateFBScore();
            }, new Dictionary<string, string> {{"score", score.ToString()}});
        }

        public void GetMyScore(Action<long> success, Action failure)
        {
            FB.API("/me/scores", HttpMethod.GET, result =>
            {
                if (result.Error != null)
                {
                    failure();
                    return;
                }
                var data = (List<object>) ((Dictionary<string, object>) Json.Deserialize(result.Text))["data"];
                // Reads the score of the first entry in the response's data array, or 0 when the
                // array is empty.
                success(data.Count > 0 ? (long) ((Dictionary<string, object>) data[0])["score"] : 0);
            });
        }

        public void UpdateFBScore()
        {
            TriggerListeners(FacebookEvent.SCORE_UPDATE);
        }

        public void GetScoredFriends(bool includeMe, Action<ScoredFBUser[]> success, Action failure)
        {
            FB.API("/app/scores", HttpMethod.GET, result =>
            {
                if (result.Error != null)
                {
                    failure();
                    return;
                }
                var users = new List<ScoredFBUser>();
                foreach (Dictionary<string, object> entry in (List<object>) ((Dictionary<string, object>) Json.Deserialize(result.Text))["data"])
                {
                    var user = (Dictionary<string, object>) entry["user"];
                    // With includeMe false, the entry whose user id equals FB.UserId is skipped;
                    // the rest keep the response's order.
                    if (!includeMe && (string) user["id"] == FB.UserId)
                    {
                        continue;
                    }
                    users.Add(new ScoredFBUser {id = (string) user["id"], Name = (string) user["name"], Score = (long) entry["score"]});
                }
                success(users.ToArray());
            });
        }

        private void TriggerListeners(FacebookEvent type)
        {
            // Listeners run from a copy, so one may add or remove listeners while being called.
            var temp = new List<Action>(_listeners[type]);
            for (int i = 0; i < temp.Count; i++)
            {
                temp[i]();
            }
        }
    }
}
