using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BrasaBex.Lib.File
{
    /// <summary>
    /// Writes each line AES-encrypted (CBC, the given key and IV) as one Base64 line, flushed to
    /// disk at once.
    /// </summary>
    public class EncryptedLocalWriter
    {
        private readonly StreamWriter _writer;
        private readonly Aes _aes;

        public EncryptedLocalWriter(string path, string key, byte[] iv)
        {
            _writer = new StreamWriter(path);
            _aes = Aes.Create();
            _aes.Key = Encoding.UTF8.GetBytes(key);
            _aes.IV = iv;
        }

        public void WriteLine(string line)
        {
            var encrypted = _aes.EncryptCbc(Encoding.UTF8.GetBytes(line), _aes.IV);
            _writer.WriteLine(Convert.ToBase64String(encrypted));
            _writer.Flush();
        }

        public void Close()
        {
            _writer.Close();
            _aes.Dispose();
        }
    }
}
