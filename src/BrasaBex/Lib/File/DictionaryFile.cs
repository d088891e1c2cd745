/*
 * Keeps a string-to-string dictionary in an encrypted file under Application.persistentDataPath,
 * with a second encrypted file holding an MD5 signature of salt, content and salt. The constructor
 * fixes the paths and salt and calls Load, which rebuilds the dictionary. Load keeps the data only
 * if the recomputed hash matches the signature, and otherwise starts empty. Typed setters and
 * getters store every value as text in the in-memory dictionary. Changes reach disk only when a
 * setter flushes, when Remove runs, or when Write is called, and Write saves to temporary files
 * before moving them over the real ones.
 */
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BrasaBex.Lib.File
{
    public class DictionaryFile
    {
        static readonly string encryptionkey = "REPLACE_WITH_32_CHAR_SECRET_KEY_";
        static readonly byte[] encryptioniv = new byte[] { 3, 4, 1, 2, 2, 0, 4, 3, 12, 33, 17, 13, 42, 23, 11, 5 };
        private readonly string _filePath;
        /// <summary>
        /// By default this is the MD5 hash of the file name, so the same content stored under
        /// another file name needs a different signature.
        /// </summary>
        private readonly string _fileSalt;
        private readonly string _fileSignaturePath;
        private Dictionary<string, string> _dataDict;

        /// <summary>
        /// An empty signature name means fileName plus ".signature", so "brasabex_store" gives
        /// "brasabex_store.signature". An empty salt means the MD5 hash of fileName.
        /// </summary>
        public DictionaryFile(string fileName, string signatureFileName = "", string fileSalt = "")
        {
            _filePath = Application.persistentDataPath + "/" + fileName;
            if (signatureFileName == string.Empty)
            {
                _fileSignaturePath = Application.persistentDataPath + "/" + fileName + ".signature";
            }
            else
            {
                _fileSignaturePath = Application.persistentDataPath + "/" + signatureFileName;
            }

            if (fileSalt == string.Empty)
            {
                _fileSalt = MD5Tool.CalculateMD5Hash(fileName);
            }
            else
            {
                _fileSalt = fileSalt;
            }

            Load();
        }

        void Load()
        {
            StringBuilder contentForHash = new StringBuilder();

            bool result;
            EncryptedLocalReader reader = null; EncryptedLocalReader signatureReader = null;

            try
            {
                reader = new EncryptedLocalReader(_filePath, encryptionkey, encryptioniv); signatureReader = new EncryptedLocalReader(_fileSignaturePath, encryptionkey, encryptioniv);
                // The signature file holds one line, which is compared below with the recomputed
                // hash.
                var signature = signatureReader.ReadLine();
                string line = reader.ReadLine();
                contentForHash.Append(_fileSalt);
                // Each line is deserialized into a fresh dictionary. If several lines exist, the
                // dictionary comes from the last one while the hash covers them all; Write
                // produces a single line.
                while (line != null)
                {
                    _dataDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(line);
                    contentForHash.Append(line);
                    line = reader.ReadLine();
                }
                contentForHash.Append(_fileSalt);
                // The hash covers the salt, every line without line breaks, then the salt again,
                // in the same order Write uses. A null signature never equals a hash, so it counts
                // as a mismatch.
                result = MD5Tool.CalculateMD5Hash(contentForHash.ToString()).Equals(signature);
                Debug.Log("[GA, Persistence: " + _filePath + "] Successfully restored.");
            }
            catch (Exception e)
            {
                // Any read or parse failure is treated the same as a signature mismatch.
                result = false;
                // First launch?
                Debug.LogError("[GA, Persistence: " + _filePath + "] Error reading file. First launch?");
                Debug.LogError(e);
            }
            finally
            {
                if (reader != null)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (Exception e)
                    {
                        Debug.Log("[Persistence: " + _filePath + "] Error closing StreamReader.");
                        Debug.LogError(e);
                    }
                }

                if (signatureReader != null)
                {
                    try
                    {
                        signatureReader.Close();
                    }
                    catch (Exception e)
                    {
                        Debug.Log("[Persistence: " + _fileSignaturePath + "] Error closing StreamReader.");
                        Debug.LogError(e);
                    }
                }
            }

            // On a failed read or a mismatch all stored values are dropped and the store starts
            // empty. Nothing is written back until the next Write.
            if (!result)
            {
                Debug.LogError("[GA, Persistence: " + _filePath + "] Failed.");
                _dataDict = new Dictionary<string, string>();
            }
        }

        public bool HasKey(string key)
        {
            return _dataDict.ContainsKey(key);
        }

        /// <summary>
        /// Values are stored as ToString text. For float this text follows the current culture, and
        /// GetFloat parses it with the current culture too.
        /// </summary>
        public void SetFloat(string key, float val, bool flush = false)
        {
            PutData(key, val.ToString(), flush);
        }

        public void SetLong(string key, long val, bool flush = false)
        {
            PutData(key, val.ToString(), flush);
        }

        public void SetInt(string key, int val, bool flush = false)
        {
            PutData(key, val.ToString(), flush);
        }

        public void SetString(string key, string val, bool flush = false)
        {
            PutData(key, val, flush);
        }
        
        public void SetBool(string key, bool val, bool flush = false)
        {
            PutData(key, val.ToString(), flush);
        }

        /// <summary>
        /// Parse throws if the stored text does not fit the type, e.g. GetInt on a key set with
        /// SetString("k", "abc"). The default is returned only when the key is absent.
        /// </summary>
        public float GetFloat(string key, float def)
        {
            if (_dataDict.ContainsKey(key))
            {
                return float.Parse(_dataDict[key]);
            }
            return def;
        }

        public long GetLong(string key, long def)
        {
            if (_dataDict.ContainsKey(key))
            {
                return long.Parse(_dataDict[key]);
            }
            return def;
        }

        public int GetInt(string key, int def)
        {
            if (_dataDict.ContainsKey(key))
            {
                return int.Parse(_dataDict[key]);
            }
            return def;
        }

        public string GetString(string key, string def)
        {
            if (_dataDict.ContainsKey(key))
            {
                return _dataDict[key];
            }
            return def;
        }
        
        /// <summary>
        /// bool.ToString gives "True" or "False", which bool.Parse reads back.
        /// </summary>
        public bool GetBool(string key, bool def)
        {
            if (_dataDict.ContainsKey(key))
            {
                return bool.Parse(_dataDict[key]);
            }
            return def;
        }

        /// <summary>
        /// Writes to disk even when the key was absent.
        /// </summary>
        public void Remove(string key)
        {
            if (_dataDict.ContainsKey(key))
            {
                _dataDict.Remove(key);
            }

            Write();
        }

        /// <summary>
        /// Removing and then adding replaces an existing value. Without flush, the change stays in
        /// memory until Write, Remove or a flushing setter.
        /// </summary>
        private void PutData(string key, string val, bool flush)
        {
            if (_dataDict.ContainsKey(key))
            {
                _dataDict.Remove(key);
            }

            _dataDict.Add(key, val);

            if (flush)
            {
                Write();
            }
        }

        public void Write()
        {
            StringBuilder contentForHash = new StringBuilder();

            EncryptedLocalWriter writer = null; EncryptedLocalWriter signatureWriter = null;
            try
            {
                // Both files are written under a .tmp suffix, so the current files stay intact if
                // writing fails partway.
                writer = new EncryptedLocalWriter(_filePath + ".tmp", encryptionkey, encryptioniv); signatureWriter = new EncryptedLocalWriter(_fileSignaturePath + ".tmp", encryptionkey, encryptioniv);
                contentForHash.Append(_fileSalt);
                var content = JsonConvert.SerializeObject(_dataDict);
                contentForHash.Append(content);
                writer.WriteLine(content);
                contentForHash.Append(_fileSalt);
                signatureWriter.WriteLine(MD5Tool.CalculateMD5Hash(contentForHash.ToString()));
                writer.Close();
                signatureWriter.Close();
                // The writers are closed before the moves so the files are complete, and Move with
                // overwrite replaces the existing files. The two moves are separate, so if the
                // process stops between them the data and signature no longer match and the next
                // Load starts empty.
                System.IO.File.Move(_filePath + ".tmp", _filePath, true);
                System.IO.File.Move(_fileSignaturePath + ".tmp", _fileSignaturePath, true);
            }
            catch (Exception e)
            {
                Debug.LogError("[GA, Persistence: " + _filePath + "] Error writing.");
                Debug.LogError(e);
            }
            finally
            {
                if (writer != null)
                {
                    try
                    {
                        writer.Close();
                        // Deleting the .tmp file clears a partial write after a failure. After a
                        // successful move the file is already gone, and File.Delete does nothing
                        // for a missing file.
                        System.IO.File.Delete(_filePath + ".tmp");
                    }
                    catch (Exception e)
                    {
                        Debug.Log("[Persistence: " + _filePath + ".tmp] Error closing StreamWriter.");
                        Debug.LogError(e);
                    }
                }

                if (signatureWriter != null)
                {
                    try
                    {
                        signatureWriter.Close();
                        System.IO.File.Delete(_fileSignaturePath + ".tmp");
                    }
                    catch (Exception e)
                    {
                        Debug.Log("[Persistence: " + _fileSignaturePath + ".tmp] Error closing StreamWriter.");
                        Debug.LogError(e);
                    }
                }
            }
        }


    }
}
