// Stand-in for the AppLovin SDK: prints the events it would send.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class AppLovin
{
    public static void TrackEvent(string eventName, Dictionary<string, string> parameters)
    {
        Debug.Log("AppLovin.TrackEvent: " + eventName + " " + JsonConvert.SerializeObject(parameters));
    }
}
