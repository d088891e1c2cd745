// Stand-in for the Parse SDK's analytics: prints the app-opened event it would send.
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public static class ParseAnalytics
    {
        public static Task TrackAppOpenedAsync()
        {
            Debug.Log("ParseAnalytics.TrackAppOpenedAsync");
            return Task.CompletedTask;
        }
    }
}
