namespace Assets.Scripts.Framework.Services
{
    /// <summary>
    /// Settings kept in the DB as strings ("settings_" + type): an enum by name, a bool as
    /// True/False, an int as its digits. ADS_ENABLED is answered from the removed-ads key.
    /// </summary>
    public class SettingsProvider : Settings, Provider
    {
        private const string KEY_PREFIX = "settings_";
        private const string REMOVED_ADS_KEY = "removed_ads_key";

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void SetSetting(SettingsType type, object value)
        {
            ServiceLocator.GetDB().SetString(KEY_PREFIX + type, value.ToString(), true);
        }

        public string GetSetting(SettingsType type)
        {
            return ServiceLocator.GetDB().GetString(KEY_PREFIX + type, null);
        }

        public bool GetSettingBool(SettingsType type)
        {
            if (type == SettingsType.ADS_ENABLED)
            {
                return !ServiceLocator.GetDB().GetBool(REMOVED_ADS_KEY, false);
            }

            var value = GetSetting(type);
            if (value == null)
            {
                return true;
            }
            return value == "1" || value == bool.TrueString;
        }
    }
}
