/*
 * Maps the lifecycle onto the SDK: creation in Awake, onResume in Start and onPause in Destroy.
 * Each TrackEvent sends one SDK event.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Analytics;
using UnityEngine;

namespace com.brataren.analytics
{
    /// <summary>
    /// Sends the events to the Adjust SDK of the Android build, through the engine's Java bridge.
    /// </summary>
    public class AdjustAndroidAdapter : Analytics
    {
        private const string APP_TOKEN = "blockpuzzle";
        private const string ENVIRONMENT = "production";

        private AndroidJavaClass _adjust;

        public void Awake()
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            // The config ties the SDK to the current activity, the app token and the environment
            // before it is handed to onCreate.
            AndroidJavaObject config = new AndroidJavaObject("com.adjust.sdk.AdjustConfig", activity, APP_TOKEN, ENVIRONMENT);

            // _adjust is set only here, so Awake must run before Start, Destroy or TrackEvent.
            _adjust = new AndroidJavaClass("com.adjust.sdk.Adjust");
            _adjust.CallStatic("onCreate", config);
        }

        public void Start()
        {
            _adjust.CallStatic("onResume");
        }

        public void Destroy()
        {
            _adjust.CallStatic("onPause");
        }

        public void TrackEvent(string eventName, Dictionary<string, string> parameters)
        {
            // The event name is passed as the event's token. Each parameter becomes a callback
            // parameter, and a null dictionary sends the event without any.
            AndroidJavaObject adjustEvent = new AndroidJavaObject("com.adjust.sdk.AdjustEvent", eventName);
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> parameter in parameters)
                {
                    adjustEvent.Call("addCallbackParameter", parameter.Key, parameter.Value);
                }
            }
            _adjust.CallStatic("trackEvent", adjustEvent);
        }
    }
}
