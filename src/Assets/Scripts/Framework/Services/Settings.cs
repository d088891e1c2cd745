/*
 * Stores a setting of any type and reads it as string or bool.
 */
namespace Assets.Scripts.Framework.Services
{
    public interface Settings
    {
        void SetSetting(SettingsType type, object value);
        string GetSetting(SettingsType type);
        bool GetSettingBool(SettingsType type);
    }
}
