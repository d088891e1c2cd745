/*
 * The ad calls the game makes: show, hide and query the banner; prepare and show an interstitial.
 */
namespace Assets.Scripts.Framework.Services.Advertising
{
    public interface AdvertisingService
    {
        void ShowBanner();
        void HideBanner();
        bool IsBannerShown();
        void PrepareInterstitial();
        void ShowInterstitial();
    }
}
