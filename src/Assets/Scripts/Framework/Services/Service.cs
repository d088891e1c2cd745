/*
 * Keys under which ServiceLocator stores providers; each getter there reads one key, and only
 * ABTest may be absent.
 */
namespace Assets.Scripts.Framework.Services
{
    public enum Service
    {
        DB,
        Settings,
        Challenge,
        GameSettings,
        Audio,
        Theme,
        Localization,
        Facebook,
        HighScore,
        Advertising,
        Store,
        User,
        PieceTrash,
        Analytics,
        GameConfig,
        Notification,
        GameService,
        ABTest
    }
}
