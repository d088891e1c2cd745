/*
 * Holds the one map from Service keys to providers and hands out each provider cast to its service
 * interface. Boot must be called before any getter or Destroy, since _services stays null until
 * then. Boot runs Awake on every provider before any Start, so a provider's Start can rely on
 * every other provider's Awake having run. Getters index the map directly, so a missing key throws
 * KeyNotFoundException and a provider that lacks the interface throws InvalidCastException;
 * GetABTest is the exception and returns null.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services
{
    public static class ServiceLocator
    {
        private static Dictionary<Service, Provider> _services;

        public static void Boot(Dictionary<Service, Provider> services)
        {
            // The caller's dictionary is kept by reference, not copied, so later changes to it are
            // seen by every getter.
            _services = services;

            foreach (var provider in _services.Values)
            {
                provider.Awake();
            }

            foreach (var provider in _services.Values)
            {
                provider.Start();
            }
        }

        /// <summary>
        /// Calls Destroy on each provider in the dictionary's enumeration order, which is
        /// unspecified; no provider should depend on another still being usable at this point.
        /// </summary>
        public static void Destroy()
        {
            foreach (var provider in _services.Values)
            {
                provider.Destroy();
            }
        }

        public static DB GetDB()
        {
            return (DB) _services[Service.DB];
        }

        public static Settings GetSettings()
        {
            return (Settings) _services[Service.Settings];
        }

        public static Challenge GetChallenge()
        {
            return (Challenge) _services[Service.Challenge];
        }

        public static GameSettings.GameSetting GetGameSettings()
        {
            return (GameSettings.GameSetting) _services[Service.GameSettings];
        }

        public static AudioService.Audio GetAudio()
        {
            return (AudioService.Audio) _services[Service.Audio];
        }

        public static Theme.ThemeService GetThemeService()
        {
            return (Theme.ThemeService) _services[Service.Theme];
        }

        public static Localization GetLocalization()
        {
            return (Localization) _services[Service.Localization];
        }

        public static Facebook.FacebookService GetFacebook()
        {
            return (Facebook.FacebookService) _services[Service.Facebook];
        }

        public static HiScore.HighScore GetHighScore()
        {
            return (HiScore.HighScore) _services[Service.HighScore];
        }

        public static Advertising.AdvertisingService GetAdvertising()
        {
            return (Advertising.AdvertisingService) _services[Service.Advertising];
        }

        public static Store.StoreService GetStore()
        {
            return (Store.StoreService) _services[Service.Store];
        }

        public static PieceTrashService.PieceTrash GetPieceTrashService()
        {
            return (PieceTrashService.PieceTrash) _services[Service.PieceTrash];
        }

        public static Analytics.Analytics GetAnalytics()
        {
            return (Analytics.Analytics) _services[Service.Analytics];
        }

        public static GameConfig.GameConfig GetGameConfig()
        {
            return (GameConfig.GameConfig) _services[Service.GameConfig];
        }

        public static GameService GetGameService()
        {
            return (GameService) _services[Service.GameService];
        }

        /// <summary>
        /// TryGetValue lets a map without an ABTest entry yield null instead of throwing, so every
        /// caller must check the result for null.
        /// </summary>
        public static ABTest.ABTestService GetABTest()
        {
            Provider provider;
            return _services.TryGetValue(Service.ABTest, out provider) ? (ABTest.ABTestService) provider : null;
        }
    }
}
