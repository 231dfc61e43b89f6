/*
 * Encrypts and decrypts with Triple DES, and in one overload single DES, for callers that pass
 * keys, IVs and data as hex strings. Each call builds a new provider, decodes the hex key with
 * ConvertHelper.HexStringToBytes, applies the chosen mode, sets the IV only in CBC mode and uses
 * zero padding. Results come back as uppercase hex, two characters per byte. No state is kept
 * between calls. The Encrypt overloads differ only in how the input becomes bytes: text through
 * Encoding.Default, hex, or a raw buffer that is padded to 8 bytes by hand.
 */
using System.Text;
using System;
using System.Security.Cryptography;
using System.IO;

namespace BelreTra.Util
{
    public  class DESEncrypt
    {
        /// <summary>
        /// Text is turned into bytes with Encoding.Default, so the ciphertext for non-ASCII input
        /// depends on the machine's code page. Zero padding rounds the input up to a multiple of 8
        /// bytes. For example, 5 bytes of input give 8 bytes of output, which is 16 hex characters.
        /// </summary>
        public static string Encrypt(string StrData, string StrHexKey, CipherMode mode = CipherMode.ECB, string StrHexIV = "3230313230323135")
        {
            TripleDESCryptoServiceProvider desTripleDESProvider = new TripleDESCryptoServiceProvider();
            desTripleDESProvider.Key = ConvertHelper.HexStringToBytes(StrHexKey);
            desTripleDESProvider.Mode = mode;
            // ECB uses no IV, so StrHexIV is ignored unless the mode is CBC.
            if (mode == CipherMode.CBC) {
                desTripleDESProvider.IV = ConvertHelper.HexStringToBytes(StrHexIV);
            }
            desTripleDESProvider.Padding = PaddingMode.Zeros;
            byte[] inputBytes = Encoding.Default.GetBytes(StrData);
            ICryptoTransform desencrypt = desTripleDESProvider.CreateEncryptor();
            byte[] outputBytes = desencrypt.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in outputBytes)
            {
                // "X2" writes each byte as two uppercase hex digits, so the string is twice as
                // long as outputBytes.
                sb.AppendFormat("{0:X2}", b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Works like the text overload, but the plaintext arrives as hex, so any byte values can
        /// be encrypted without a text encoding.
        /// </summary>
        public static string HexEncrypt(string StrHexData, string StrHexKey, CipherMode mode = CipherMode.ECB, string StrHexIV = "3230313230323135")
        {
            TripleDESCryptoServiceProvider desTripleDESProvider = new TripleDESCryptoServiceProvider();
            desTripleDESProvider.Key = ConvertHelper.HexStringToBytes(StrHexKey);
            desTripleDESProvider.Mode = mode;
            if (mode == CipherMode.CBC)
            {
                desTripleDESProvider.IV = ConvertHelper.HexStringToBytes(StrHexIV);
            }
            desTripleDESProvider.Padding = PaddingMode.Zeros;
            byte[] inputBytes = ConvertHelper.HexStringToBytes(StrHexData);
            ICryptoTransform desencrypt = desTripleDESProvider.CreateEncryptor();
            byte[] outputBytes = desencrypt.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in outputBytes)
            {
                sb.AppendFormat("{0:X2}", b);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns an empty string when dwDataLen is over 1024 and also when any step throws, such
        /// as a bad key or an array shorter than dwDataLen.
        /// </summary>
        public static string Encrypt(byte[] ByteArrData, int dwDataLen, string StrHexKey, CipherMode mode = CipherMode.ECB, string StrHexIV = "3230313230323135")
        {
            try
            {
                String ret = "";
                if (dwDataLen > 1024)
                {
                    return ret;
                }
                Int32 tmplen = dwDataLen;
                // Rounds the length up to the next multiple of 8. For example, 13 gives MOD 5 and
                // a length of 16, while 16 stays 16.
                if (tmplen % 8 > 0)
                {
                    int MOD = tmplen % 8;
                    if (MOD > 0)
                    {
                        tmplen = tmplen + 8 - MOD;
                    }
                }
                byte[] dst = new byte[tmplen];
                Array.Clear(dst, 0, tmplen);
                // Only the first dwDataLen bytes are copied, and the rest of dst stays zero.
                Array.Copy(ByteArrData, 0, dst, 0, dwDataLen);

                TripleDESCryptoServiceProvider desTripleDESProvider = new TripleDESCryptoServiceProvider();
                desTripleDESProvider.Key = ConvertHelper.HexStringToBytes(StrHexKey);
                desTripleDESProvider.Mode = mode;
                if (mode == CipherMode.CBC)
                {
                    desTripleDESProvider.IV = ConvertHelper.HexStringToBytes(StrHexIV);
                }
                desTripleDESProvider.Padding = PaddingMode.Zeros;
                ICryptoTransform desencrypt = desTripleDESProvider.CreateEncryptor();
                // dst is already a whole number of 8-byte blocks, so zero padding adds nothing
                // here.
                byte[] outputBytes = desencrypt.TransformFinalBlock(dst, 0, dst.Length);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in outputBytes)
                {
                    sb.AppendFormat("{0:X2}", b);
                }
                return sb.ToString();
            }
            catch 
            {
                return "";
            }
        }

        /// <summary>
        /// Single DES in ECB mode with no padding, so str must be a multiple of 8 bytes or
        /// TransformFinalBlock throws. The key bytes go straight to the provider's non-public
        /// _NewEncryptor, reached by reflection, together with ECB, a null IV, a feedback size of 0
        /// and the Encrypt value of the non-public CryptoAPITransformMode enum. If that type is not
        /// found at runtime, GetType returns null and the next line throws.
        /// </summary>
        public static string Encrypt(byte[] str, byte[] key)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Padding = PaddingMode.None;

            Type typeMode = Type.GetType("System.Security.Cryptography.CryptoAPITransformMode");
            object enumMode = typeMode.GetField("Encrypt",System.Reflection.BindingFlags.Static|System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Public).GetValue(typeMode);
            var mi = des.GetType().GetMethod("_NewEncryptor", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            ICryptoTransform ic = (ICryptoTransform)mi.Invoke(des, new object[5] { key, CipherMode.ECB, null, 0, enumMode });
            byte[] retArr = ic.TransformFinalBlock(str, 0, str.Length);

            // BitConverter gives "AB-CD" style text, and removing the dashes matches the uppercase
            // hex of the other methods.
            return BitConverter.ToString(retArr).Replace("-", "");
        }

        /// <summary>
        /// Reverses Encrypt or HexEncrypt when given the same key, mode and IV. The plaintext comes
        /// back as hex rather than text, and the zero padding is not removed, so trailing 00 bytes
        /// stay in the result.
        /// </summary>
        public static string Decrypt(string StrHexData, string StrHexKey, CipherMode mode = CipherMode.ECB, string StrHexIV = "3230313230323135")
        {
            TripleDESCryptoServiceProvider desTripleDESProvider = new TripleDESCryptoServiceProvider();
            desTripleDESProvider.Key = ConvertHelper.HexStringToBytes(StrHexKey);
            desTripleDESProvider.Mode = mode;
            if (mode == CipherMode.CBC)
            {
                desTripleDESProvider.IV = ConvertHelper.HexStringToBytes(StrHexIV);
            }
            desTripleDESProvider.Padding = PaddingMode.Zeros;
            byte[] inputBytes = ConvertHelper.HexStringToBytes(StrHexData);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, desTripleDESProvider.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputBytes, 0, inputBytes.Length);
            // FlushFinalBlock pushes the last block into ms, and ToArray would miss it without
            // this call.
            cs.FlushFinalBlock();
            byte[] decrypted = ms.ToArray();
            StringBuilder sb = new StringBuilder();
            foreach (byte b in decrypted)
            {
                sb.AppendFormat("{0:X2}", b);
            }
            return sb.ToString();
        }
    }
}
