// Stand-in for the ad SDK's banner view: prints what it would show.
using UnityEngine;

namespace Ads
{
    public class BannerView
    {
        private readonly string _adUnitId;

        public BannerView(string adUnitId)
        {
            _adUnitId = adUnitId;
        }

        public void Show()
        {
            Debug.Log("Ad: banner shown (" + _adUnitId + ")");
        }

        public void Hide()
        {
            Debug.Log("Ad: banner hidden (" + _adUnitId + ")");
        }
    }
}
