// Stand-in for the ad SDK's interstitial: loads at once and prints what it would show.
using UnityEngine;

namespace Ads
{
    public class InterstitialAd
    {
        private readonly string _adUnitId;
        private bool _loaded;

        public InterstitialAd(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public void Load()
        {
            _loaded = true;
            Debug.Log("Ad: interstitial loaded (" + _adUnitId + ")");
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void Show()
        {
            _loaded = false;
            Debug.Log("Ad: interstitial shown (" + _adUnitId + ")");
        }
    }
}
