// Stand-in for the Facebook SDK: signs in a local user with the permissions asked and answers the Graph paths the game uses;
// the friends who play are read from facebook_friends.json in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Facebook
{
    public static class FB
    {
        private const string LocalUserName = "Local Player";

        private static string[] _granted = new string[0];

        public static bool IsLoggedIn { get; private set; }

        public static string UserId { get; private set; }

        public static void Init(Action onInit)
        {
            // Calls back at once, where the SDK initializes asynchronously.
            onInit();
        }

        /// <summary>
        /// Signs in at once as user 1000 and grants every permission asked, where the SDK shows a
        /// login dialog in which permissions can be declined.
        /// </summary>
        public static void Login(string scope, FacebookDelegate callback)
        {
            IsLoggedIn = true;
            UserId = "1000";
            _granted = scope.Split(',').Select(p => p.Trim()).ToArray();
            Debug.Log("Facebook: logged in as " + LocalUserName);
            callback(new FBResult {Text = JsonConvert.SerializeObject(new {user_id = UserId, granted_permissions = _granted})});
        }

        public static void Logout()
        {
            IsLoggedIn = false;
            UserId = null;
            _granted = new string[0];
        }

        public static void API(string query, HttpMethod method, FacebookDelegate callback, Dictionary<string, string> formData = null)
        {
            if (Environment.GetEnvironmentVariable("FB_GRAPH_ERROR") == "1")
            {
                callback(new FBResult {Error = "Graph error"});
                return;
            }
            if (!IsLoggedIn)
            {
                callback(new FBResult {Error = "An active access token must be used"});
                return;
            }
            var path = query.Split('?')[0];
            if (path == "/me/permissions")
            {
                callback(new FBResult {Text = JsonConvert.SerializeObject(new {data = _granted.Select(p => new {permission = p, status = "granted"})})});
            }
            else if (path == "/me/scores" && method == HttpMethod.POST)
            {
                File.WriteAllText(ScoreFile(), JsonConvert.SerializeObject(new {score = long.Parse(formData["score"])}));
                callback(new FBResult {Text = "true"});
            }
            else if (path == "/me/scores")
            {
                var scores = new List<object>();
                if (File.Exists(ScoreFile()))
                {
                    scores.Add(Score(UserId, LocalUserName, MyScore()));
                }
                callback(new FBResult {Text = JsonConvert.SerializeObject(new {data = scores})});
            }
            else if (path == "/app/scores")
            {
                var friends = Path.Combine(Application.persistentDataPath, "facebook_friends.json");
                var scores = JsonConvert.DeserializeAnonymousType(File.Exists(friends) ? File.ReadAllText(friends) : "[]", new[] {new {id = "", name = "", score = 0L}}).ToList();
                if (File.Exists(ScoreFile()))
                {
                    scores.Add(new {id = UserId, name = LocalUserName, score = MyScore()});
                }
                var data = scores.OrderByDescending(s => s.score).Select(s => Score(s.id, s.name, s.score));
                callback(new FBResult {Text = JsonConvert.SerializeObject(new {data})});
            }
            else if (path.EndsWith("/picture"))
            {
                // Any picture path gives a blank 50 by 50 texture, not the profile image.
                callback(new FBResult {Texture = new Texture2D(50, 50)});
            }
            else
            {
                callback(new FBResult {Error = "Unknown path " + path});
            }
        }

        private static object Score(string id, string name, long score)
        {
            return new {score, user = new {id, name}};
        }

        private static long MyScore()
        {
            return JsonConvert.DeserializeAnonymousType(File.ReadAllText(ScoreFile()), new {score = 0L}).score;
        }

        private static string ScoreFile()
        {
            return Path.Combine(Application.persistentDataPath, "facebook_scores.json");
        }
    }
}
