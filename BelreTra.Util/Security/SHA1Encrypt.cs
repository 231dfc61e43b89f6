/*
 * Hashes text with SHA-1 after encoding it with the named charset, and returns uppercase hex with
 * no dashes (40 characters).
 */
using System;
using System.Security.Cryptography;

namespace BelreTra.Util.Security
{
    public static class SHA1Encrypt
    {
        public static string SHA1(string content, string charset)
        {
            try
            {
                SHA1 sha1 = new SHA1CryptoServiceProvider();
                // GetEncoding throws for an unknown charset name. The catch then wraps any failure
                // in a new Exception that holds only the original message, not the original
                // exception.
                byte[] bytesIn = System.Text.Encoding.GetEncoding(charset).GetBytes(content);
                byte[] bytesOut = sha1.ComputeHash(bytesIn);
                sha1.Dispose();
                string result = BitConverter.ToString(bytesOut);
                result = result.Replace("-", "");
                return result;
            }
            catch (Exception ex)
            {
                throw new Exception("SHA1加密出错：" + ex.Message);
            }
        }
    }
}
