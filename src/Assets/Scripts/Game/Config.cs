/*
 * Registers one provider per service key and boots the ServiceLocator with them, so Initialize has
 * to run before any ServiceLocator getter is used, and Game.Awake calls it first. Analytics is
 * registered as a single AnalyticsProxy built from a list of two adapters. AppDataKey holds a
 * persistence key string.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services;
using Assets.Scripts.Framework.Services.Advertising;
using Assets.Scripts.Framework.Services.Analytics;
using Assets.Scripts.Framework.Services.Analytics.Implementations.BrasaBex;
using Assets.Scripts.Framework.Services.AudioService;
using Assets.Scripts.Framework.Services.Facebook;
using Assets.Scripts.Framework.Services.GameConfig;
using Assets.Scripts.Framework.Services.GameSettings;
using Assets.Scripts.Framework.Services.HiScore;
using Assets.Scripts.Framework.Services.PieceTrashService;
using Assets.Scripts.Framework.Services.Store;
using Assets.Scripts.Framework.Services.Theme;
using Assets.Scripts.Framework.Services.UserService;
using com.brataren.analytics;

namespace Assets.Scripts.Game
{
    public static class Config
    {
        public const int ApplicationVersion = 34;

        public static void Initialize()
        {
            // The collection initializer calls Add, so a repeated service key would throw here
            // instead of replacing a provider.
            Dictionary<Service, Provider> services = new Dictionary<Service, Provider>
            {
                {Service.DB, new FilePersistence()},
                {Service.Settings, new SettingsProvider()},
                {Service.Challenge, new ChallengeProvider()},
                {Service.GameSettings, new GameSettingProvider()},
                {Service.Audio, new AudioProvider()},
                {Service.Theme, new ThemeServiceProvider()},
                {Service.Localization, new LocalizationProvider()},
                {Service.Facebook, new FacebookProvider()},
                {Service.HighScore, new HSProvider()},
                {Service.Advertising, new AdmobAdapter()},
                {Service.Store, new StoreProvider()},
                {Service.User, new UserProvider()},
                {Service.PieceTrash, new PieceTrashProvider()},
                {Service.Analytics, new AnalyticsProxy(new List<Analytics>
                {
                    new AdjustAndroidAdapter(),
                    new BrasaBexAdapter()
                })},
                {Service.GameConfig, new GameConfigProvider() },
                {Service.Notification, new NotificationProvider() },
                {Service.GameService, new GooglePlayServicesProvider() }
            };

            // Services become reachable through the locator only once this call hands over the
            // map.
            ServiceLocator.Boot(services);
        }
    }
}

public class AppDataKey
{
    /// <summary>
    /// Declared outside the namespace, so it is referenced without a using directive.
    /// </summary>
    public static readonly string USER_CHALLENGE_SCORE_KEY = "bestChallengeScore";
}
