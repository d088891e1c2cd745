using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BrasaBex.Lib.File
{
    /// <summary>
    /// Reads the lines an EncryptedLocalWriter wrote. The constructor throws when the file is
    /// missing; a line that does not decrypt throws from ReadLine.
    /// </summary>
    public class EncryptedLocalReader
    {
        private readonly StreamReader _reader;
        private readonly Aes _aes;

        public EncryptedLocalReader(string path, string key, byte[] iv)
        {
            _reader = new StreamReader(path);
            _aes = Aes.Create();
            _aes.Key = Encoding.UTF8.GetBytes(key);
            _aes.IV = iv;
        }

        public string ReadLine()
        {
            var line = _reader.ReadLine();
            if (line == null)
            {
                return null;
            }
            return Encoding.UTF8.GetString(_aes.DecryptCbc(Convert.FromBase64String(line), _aes.IV));
        }

        public void Close()
        {
            _reader.Close();
            _aes.Dispose();
        }
    }
}
