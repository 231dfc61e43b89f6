/*
 * Computes MD5 over the UTF-8 bytes of a string and returns lowercase hex, either the full 32
 * characters or the middle 16.
 */
using System.Text;
using System.Security.Cryptography;

namespace BelreTra.Util
{
    public class Md5Helper
    {
        /// <summary>
        /// With code 16, characters 8 to 23 of the 32-character digest are returned, which are the
        /// middle 8 bytes. Any code other than 16 or 32 returns an empty string.
        /// </summary>
        public static string Encrypt(string str, int code)
        {
            string pass = string.Empty;

            if (code == 16)
            {
                pass = Hash(str).Substring(8, 16);
            }
            if (code == 32)
            {
                pass = Hash(str);
            }

            return pass;
        }

        public static string Hash(string input)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
            StringBuilder strBuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                strBuilder.Append(hash[i].ToString("x2"));
            }
            return strBuilder.ToString();
        }
    }
}
