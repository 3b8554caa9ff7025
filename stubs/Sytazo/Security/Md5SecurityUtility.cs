// Stand-in for Sytazo.Security.Md5SecurityUtility (the maker's security library).
using System;
using System.IO;
using System.Security.Cryptography;

namespace Sytazo.Security
{
    public static class Md5SecurityUtility
    {
        /// <summary>
        /// The MD5 of the file's bytes as 32 lower-case hex digits.
        /// </summary>
        public static string GetMd5HashFromFile(string fileName)
        {
            using var stream = File.OpenRead(fileName);
            return Convert.ToHexString(MD5.HashData(stream)).ToLowerInvariant();
        }
    }
}
