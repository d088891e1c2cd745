/*
 * Implements the DB service over a single DictionaryFile named "db", passing every read, write and
 * removal straight to it with the same key, default and flush arguments. Awake must run before any
 * other member, because _file is only created there. ServiceLocator.Boot calls every provider's
 * Awake before any Start, which satisfies that order.
 */
using BrasaBex.Lib.File;

namespace Assets.Scripts.Framework.Services
{
    /// <summary>
    /// The DB kept in an encrypted, signed file. Sets stay in memory until a flush, a Remove or
    /// Destroy writes the file.
    /// </summary>
    public class FilePersistence : DB, Provider
    {
        private DictionaryFile _file;

        /// <summary>
        /// Every other member uses _file, so calling one before Awake throws a
        /// NullReferenceException on the null field.
        /// </summary>
        public void Awake()
        {
            _file = new DictionaryFile("db");
        }

        public void Start()
        {
        }

        public void Destroy()
        {
            // Values set without flush reach disk here at the latest, so they survive only if
            // Destroy is actually called.
            _file.Write();
        }

        public bool HasKey(string key)
        {
            return _file.HasKey(key);
        }

        public int GetInt(string key, int def = 0)
        {
            return _file.GetInt(key, def);
        }

        public long GetLong(string key, long def = 0)
        {
            return _file.GetLong(key, def);
        }

        public bool GetBool(string key, bool def = false)
        {
            return _file.GetBool(key, def);
        }

        public string GetString(string key, string def = null)
        {
            return _file.GetString(key, def);
        }

        public void SetInt(string key, int value, bool flush = false)
        {
            _file.SetInt(key, value, flush);
        }

        public void SetLong(string key, long value, bool flush = false)
        {
            _file.SetLong(key, value, flush);
        }

        public void SetBool(string key, bool value, bool flush = false)
        {
            _file.SetBool(key, value, flush);
        }

        public void SetString(string key, string value, bool flush = false)
        {
            _file.SetString(key, value, flush);
        }

        public void Remove(string key)
        {
            _file.Remove(key);
        }
    }
}
