using System;
using System.Security.Cryptography;
using System.Text;

namespace BrasaBex.Lib.File
{
    public static class MD5Tool
    {
        /// <summary>
        /// The MD5 of the string's UTF-8 bytes as lowercase hex.
        /// </summary>
        public static string CalculateMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        }
    }
}
