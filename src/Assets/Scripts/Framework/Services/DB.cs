/*
 * Typed key-value storage. Each getter takes a default and each setter a flush flag, which
 * ChallengeProvider sets true for the challenge score.
 */
namespace Assets.Scripts.Framework.Services
{
    public interface DB
    {
        bool HasKey(string key);
        int GetInt(string key, int def = 0);
        long GetLong(string key, long def = 0);
        bool GetBool(string key, bool def = false);
        string GetString(string key, string def = null);
        void SetInt(string key, int value, bool flush = false);
        void SetLong(string key, long value, bool flush = false);
        void SetBool(string key, bool value, bool flush = false);
        void SetString(string key, string value, bool flush = false);
        void Remove(string key);
    }
}
