// Stand-in for the Google Play Games plugin: the local player, who signs in at once.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public string userName
        {
            get { return "Local Player"; }
        }

        public string id
        {
            get { return "local_player"; }
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }

        public void SignOut()
        {
            authenticated = false;
        }
    }
}
