/*
 * Provides two helpers over UTF-8 bytes: SHA-256 as lowercase hex, and HMAC-SHA256 keyed by a
 * secret as Base64.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace BelreTra.Util.Security
{
    public static class SHA256Helper
    {
        public static string sha256(string data)
        {
            var bytes = Encoding.UTF8.GetBytes(data);
            // The 32-byte digest becomes 64 lowercase hex characters.
            var hash = SHA256.Create().ComputeHash(bytes);
            var sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// A null secret becomes an empty key rather than an error, but null data still throws in
        /// GetBytes. The 32-byte HMAC is returned as 44 Base64 characters.
        /// </summary>
        public static string hmacSha256(string data, string secret)
        {
            secret = secret ?? "";

            UTF8Encoding encoder = new UTF8Encoding();

            Byte[] keyByte = encoder.GetBytes(secret);
            Byte[] messageBytes = encoder.GetBytes(data);
            using (HMACSHA256 mySha256 = new HMACSHA256(keyByte))
            {
                byte[] hashValue = mySha256.ComputeHash(messageBytes);
                return System.Convert.ToBase64String(hashValue);
            }
        }
    }
}
