/*
 * String keys for texts and settings, each equal to its own name: app ids, store rating links,
 * credits, game-over messages, version and store notices, social links, and support mail fields.
 */
namespace Assets.Scripts.Framework.Services
{
    public static class Dict
    {
        public const string ANDROID_APP_ID = "ANDROID_APP_ID";
        public const string IOS_APP_ID = "IOS_APP_ID";
        public const string RATING_ANDROID_URL = "RATING_ANDROID_URL";
        public const string RATING_IOS_URL = "RATING_IOS_URL";
        public const string CREDITS_TEXT = "CREDITS_TEXT";
        public const string GAMEOVER_NEW_HIGH_SCORE = "GAMEOVER_NEW_HIGH_SCORE";
        public const string GAMEOVER_NO_MOVES_LEFT = "GAMEOVER_NO_MOVES_LEFT";
        public const string NEW_VERSION_AVAILABLE = "NEW_VERSION_AVAILABLE";
        public const string LOADING_STORE = "LOADING_STORE";
        public const string REMOVE_ADS_PANEL_TITLE = "REMOVE_ADS_PANEL_TITLE";
        public const string STORE_NOT_CONNECTED_ERROR = "STORE_NOT_CONNECTED_ERROR";
        public const string STORE_PURCHASE_FAILED_ERROR = "STORE_PURCHASE_FAILED_ERROR";
        /// <summary>
        /// Each social link comes as an Android app link plus a fallback link.
        /// </summary>
        public const string SETTINGS_FB_ANDROID_LINK = "SETTINGS_FB_ANDROID_LINK";
        public const string SETTINGS_FB_FALLBACK_LINK = "SETTINGS_FB_FALLBACK_LINK";
        public const string SETTINGS_TWITTER_ANDROID_APP_LINK = "SETTINGS_TWITTER_ANDROID_APP_LINK";
        public const string SETTINGS_TWITTER_FALLBACK_LINK = "SETTINGS_TWITTER_FALLBACK_LINK";
        /// <summary>
        /// ADRESS is spelled this way in both name and value, so lookups must use it as written.
        /// </summary>
        public const string SETTINGS_SUPPORT_MAIL_ADRESS = "SETTINGS_SUPPORT_MAIL_ADRESS";
        public const string SETTINGS_SUPPORT_MAIL_SUBJECT = "SETTINGS_SUPPORT_MAIL_SUBJECT";
        public const string SETTINGS_SUPPORT_MAIL_BODY = "SETTINGS_SUPPORT_MAIL_BODY";
    }
}
