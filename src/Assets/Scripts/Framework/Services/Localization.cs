/*
 * Returns the localized display string for a key.
 */
namespace Assets.Scripts.Framework.Services
{
    public interface Localization
    {
        string GetString(string key);
    }
}
