/*
 * Reads test values by key as int or string, with a presence check.
 */
namespace Assets.Scripts.Framework.Services.ABTest
{
    public interface ABTestService
    {
        bool ContainsValueFor(string key);
        int GetInt(string key);
        string GetString(string key);
    }
}
