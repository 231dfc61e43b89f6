/*
 * Encrypts and decrypts with AES in ECB mode and zero padding, using a 16-byte key built from a
 * string. EncryptForVB turns text into hex ciphertext with ConvertHelper.BytesToHexString, and
 * DecryptForVB reads that hex back and returns the text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace BelreTra.Util.Security
{
    //AES加密解密，网页与VB用户端通讯加密
    public class AESEncrypt
    {
        /// <summary>
        /// Key bytes are the UTF-8 bytes of the string, zero-filled up to 16, which gives AES-128.
        /// For example, "abc" becomes 3 bytes followed by 13 zero bytes. A key longer than 16 UTF-8
        /// bytes makes Array.Copy throw.
        /// </summary>
        private static byte[] GetAesKey(string key)
        {
            byte[] newaeskey = new byte[16];
            byte[] byte_key = Encoding.UTF8.GetBytes(key);
            Array.Copy(byte_key, newaeskey, byte_key.Length);
            return newaeskey;
        }

        public static string EncryptForVB(string asciistring, string key)   //to 16HexString
        {
            // The input is encoded as UTF-8, and zero padding rounds it up to a multiple of 16
            // bytes.
            Byte[] toEncryptArray = Encoding.UTF8.GetBytes(asciistring);

            using (System.Security.Cryptography.AesCryptoServiceProvider aes = new System.Security.Cryptography.AesCryptoServiceProvider())
            {
                aes.Key = GetAesKey(key);
                aes.Mode = System.Security.Cryptography.CipherMode.ECB;
                aes.Padding = System.Security.Cryptography.PaddingMode.Zeros;

                using (System.Security.Cryptography.ICryptoTransform cTransform = aes.CreateEncryptor())
                {
                    Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                    aes.Clear();
                    aes.Dispose();
                    return ConvertHelper.BytesToHexString(resultArray);
                }
            }
        }

        public static string DecryptForVB(string hexstring, string key)   //from 16HexString
        {
            using (System.Security.Cryptography.AesCryptoServiceProvider aes = new System.Security.Cryptography.AesCryptoServiceProvider())
            {
                aes.Key = GetAesKey(key);
                aes.Mode = System.Security.Cryptography.CipherMode.ECB;
                aes.Padding = System.Security.Cryptography.PaddingMode.Zeros;

                using (System.Security.Cryptography.ICryptoTransform cTransform = aes.CreateDecryptor())
                {
                    Byte[] toEncryptArray = ConvertHelper.HexStringToBytes(hexstring);
                    Byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                    aes.Clear();
                    // Trailing NUL characters left by the zero padding are trimmed, so a plaintext
                    // that itself ended in NULs loses them.
                    return System.Text.Encoding.Default.GetString(resultArray).TrimEnd('\0');
                }
            }
        }
    }
}
