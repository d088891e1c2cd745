/*
 * Fetches remote configuration once at start-up and applies it on the main thread. It covers an
 * interstitial delay, a welcome popup, a new-version prompt, a decoration flag and promotion data.
 * The continuation is scheduled on the captured synchronization context, so it can touch Unity
 * objects such as PopupPanel and PromoManager. Values are first read into fields with matching
 * flags, and a second pass consumes and resets those flags. An app-open event is tracked at the
 * end.
 */
using UnityEngine;
using Parse;
using System;
using System.Threading.Tasks;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Game;

public class ParseManager : MonoBehaviour
{

    /// <summary>
    /// Shared default that stays in use until a remote interstitialDelay value overwrites it.
    /// </summary>
    public static float INTERSTITIAL_DELAY = 0.1f;

    // These class instances will store live data from the server
    string welcomeMessage;
    float interstitialDelay;
    int activeVersion;
    int decoration;
    int promoVersion;
    string promoIOSURL;
    string promoAndroidURL;
    string promoIconURL;
    string promoPictureURL;
    bool displayWelcome;
    bool displayUpdate;
    bool decorationUpdate;
    bool isAndroid;
    bool isIOS;
    bool hasPromo;

    /// <summary>
    /// Snapshot of PromoManager.CurrentVersion taken before the fetch; it decides whether promo
    /// URLs are read.
    /// </summary>
    int localPromoVersion;

    void Start()
    {
        localPromoVersion = PromoManager.CurrentVersion;
        // Fetch from the Server
        ParseConfig.GetAsync().ContinueWith(t =>
            {
                Debug.Log("ParseConfig Loaded!");

                // A missing or empty message leaves displayWelcome false.
                if (ParseConfig.CurrentConfig.TryGetValue<string>("welcomeMessage", out welcomeMessage) && !string.IsNullOrEmpty(welcomeMessage))
                {
                    displayWelcome = true;
                }
                if (ParseConfig.CurrentConfig.TryGetValue<float>("interstitialDelay", out interstitialDelay))
                {
                    INTERSTITIAL_DELAY = interstitialDelay;
                }
                // Both keys are read into activeVersion. Either one exceeding
                // Config.ApplicationVersion sets displayUpdate, e.g. remote 12 against local 11.
                if (ParseConfig.CurrentConfig.TryGetValue<int>("activeVersion", out activeVersion) && activeVersion > Config.ApplicationVersion)
                {
                    isIOS = true;
                    displayUpdate = true;
                }
                if (ParseConfig.CurrentConfig.TryGetValue<int>("activeAndroidVersion", out activeVersion) && activeVersion > Config.ApplicationVersion)
                {
                    isAndroid = true;
                    displayUpdate = true;
                }
                if (ParseConfig.CurrentConfig.TryGetValue<int>("decoration", out decoration))
                {
                    decorationUpdate = true;
                }
                if (ParseConfig.CurrentConfig.TryGetValue<int>("promoVersion", out promoVersion))
                {
                    if(promoVersion > localPromoVersion)
                    {
                        // URLs are read only for a version newer than the snapshot, but hasPromo
                        // is set whenever promoVersion is present.
                        ParseConfig.CurrentConfig.TryGetValue<string>("promoIOSURL", out promoIOSURL);
                        ParseConfig.CurrentConfig.TryGetValue<string>("promoAndroidURL", out promoAndroidURL);
                        ParseConfig.CurrentConfig.TryGetValue<string>("promoIconURL", out promoIconURL);
                        ParseConfig.CurrentConfig.TryGetValue<string>("promoPictureURL", out promoPictureURL);
                    }
                    hasPromo = true;
                }

                if (displayWelcome)
                {
                    displayWelcome = false;
                    // The popup appears only when the message differs from
                    // PromoManager.LastWelcomeMessage, which is then updated, so a repeated
                    // message is not shown twice.
                    if (!PromoManager.LastWelcomeMessage.Equals(welcomeMessage))
                    {
                        PromoManager.LastWelcomeMessage = welcomeMessage;
                        PopupPanel.Instance.Show(welcomeMessage);
                    }
                }
                if (displayUpdate)
                {
                    displayUpdate = false;
                    if (isIOS)
                    {
                        isIOS = false;
                    }
                    // The Android flag opens a popup with the localized new-version text and a
                    // store link built from the localized app id.
                    if (isAndroid)
                    {
                        isAndroid = false;
                        PopupPanel.Instance.Show(ServiceLocator.GetLocalization().GetString(Dict.NEW_VERSION_AVAILABLE), "https://play.google.com/store/apps/details?id=" + ServiceLocator.GetLocalization().GetString(Dict.ANDROID_APP_ID)); 
                    }
                    
                }

                if (decorationUpdate)
                {
                    decorationUpdate = false;
                    // Anything other than 1 becomes 0, e.g. 2 becomes 0.
                    decoration = decoration == 1 ? 1 : 0;
                    PromoManager.CurrentDecoration = decoration;
                }

                if (hasPromo)
                {
                    hasPromo = false;
                    PromoManager.Version = promoVersion;
                    // A remote version of 0 resets the local current version to 0.
                    if (promoVersion == 0)
                        PromoManager.CurrentVersion = 0;
                    else
                    {

                        // PromoManager.Version now holds the remote value. URLs are copied only
                        // when it exceeds CurrentVersion, and loading the image also needs a live
                        // PromoManager instance.
                        if (PromoManager.Version > PromoManager.CurrentVersion)
                        {
                            PromoManager.IOSURL = promoIOSURL;
                            PromoManager.AndroidURL = promoAndroidURL;
                            PromoManager.IconURL = promoIconURL;
                            PromoManager.PictureURL = promoPictureURL;
                        }
                        if (PromoManager.Instance && PromoManager.Version > PromoManager.CurrentVersion)
                        {
                            PromoManager.Instance.loadImage();
                        }

                    }
                }

                ParseAnalytics.TrackAppOpenedAsync();

            }, TaskScheduler.FromCurrentSynchronizationContext());
    }
}
