/*
 * Forwards analytics to GA, which is configured once in Awake; Start and Destroy do nothing.
 */
using System.Collections.Generic;
using Assets.Scripts.Game;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Analytics.Implementations.BrasaBex
{
    public class BrasaBexAdapter : Analytics
    {
        private const string APPLICATION_ID = "blockpuzzle";

        public void Awake()
        {
            // Uses production mode and the app version from Config. The device's unique identifier
            // serves as both the user id and the IDFA.
            GA.Init(new GAConfig()
                .SetApplicationId(APPLICATION_ID)
                .SetMode(GAConfig.PROD)
                .SetUserId(SystemInfo.deviceUniqueIdentifier)
                .SetIDFA(SystemInfo.deviceUniqueIdentifier)
                .SetApplicationVersion(Config.ApplicationVersion.ToString()));
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void TrackEvent(string eventName, Dictionary<string, string> parameters)
        {
            // The event name and parameters go to GA.TrackEvent unchanged.
            GA.TrackEvent(eventName, parameters);
        }
    }
}
