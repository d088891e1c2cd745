/*
 * Shows banner and interstitial ads unless the ADS_ENABLED setting is off. Awake must run first,
 * because it creates both ad objects that every other method uses.
 */
using Ads;

namespace Assets.Scripts.Framework.Services.Advertising
{
    public class AdmobAdapter : AdvertisingService, Provider
    {
        private const string BANNER_ID = "BANNER_ID_PLACEHOLDER";
        private const string INTERSTITIAL_ID = "INTERSTITIAL_ID_PLACEHOLDER";

        private BannerView _banner;
        private InterstitialAd _interstitial;
        /// <summary>
        /// Tracks only calls made through this adapter; HideBanner trusts this flag rather than
        /// asking the banner.
        /// </summary>
        private bool _bannerShown;

        public void Awake()
        {
            _banner = new BannerView(BANNER_ID);
            _interstitial = new InterstitialAd(INTERSTITIAL_ID);
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void ShowBanner()
        {
            if (AdsRemoved())
            {
                return;
            }
            _banner.Show();
            _bannerShown = true;
        }

        public void HideBanner()
        {
            if (!_bannerShown)
            {
                return;
            }
            _banner.Hide();
            _bannerShown = false;
        }

        public bool IsBannerShown()
        {
            return _bannerShown;
        }

        public void PrepareInterstitial()
        {
            if (AdsRemoved() || _interstitial.IsLoaded())
            {
                return;
            }
            _interstitial.Load();
        }

        public void ShowInterstitial()
        {
            // Shows nothing unless PrepareInterstitial started a load earlier and that load has
            // finished.
            if (AdsRemoved() || !_interstitial.IsLoaded())
            {
                return;
            }
            _interstitial.Show();
        }

        /// <summary>
        /// The setting is read on every call, so turning ads off takes effect at once. HideBanner
        /// is not gated by it, so a banner already up can still be hidden.
        /// </summary>
        private static bool AdsRemoved()
        {
            return !ServiceLocator.GetSettings().GetSettingBool(SettingsType.ADS_ENABLED);
        }
    }
}
