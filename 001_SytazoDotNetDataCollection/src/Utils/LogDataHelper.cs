/*
 * Hashes a string with SHA-256 over its UTF-8 bytes and returns 64 lowercase hex characters;
 * callers keep a short prefix as a digest.
 */
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Sytazo.DotNet.DataCollection.Utils
{
    public static class LogDataHelper
    {
        public static string ComputeSha256Hash(string rawData)
        {
            // Null, empty or whitespace-only input yields an empty string, not the hash of that
            // input.
            if (string.IsNullOrWhiteSpace(rawData))
            {
                return string.Empty;
            }
            
            using (var sha256 = SHA256.Create())
            {
                var bytes = sha256.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                var builder = new StringBuilder();
                foreach (var t in bytes)
                {
                    builder.Append(t.ToString("x2"));
                }

                return builder.ToString();
            }
        }
    }
}
