/*
 * Keys of the persisted settings read and written through Settings.
 */
namespace Assets.Scripts.Framework.Services
{
    public enum SettingsType
    {
        THEME,
        SFX,
        ADS_ENABLED
    }
}
