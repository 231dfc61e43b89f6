/*
 * Checks the BelreTra utility helpers against fixed expectations: XML config editing, hex, BCD and
 * date conversions, packed struct marshalling, Triple DES, AES, hashes, HTTP clients, validators
 * and code-to-name lookups. Crypto tests compare the library with the local Tdes reference, which
 * uses the platform TripleDES with zero padding, so both sides share Key and Iv. HTTP tests start
 * a loopback echo server on a port from FreePort and assert on what actually reached it. The
 * config test works on a GUID-named temp directory that the finally block deletes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using BelreTra.Util;
using BelreTra.Util.Security;
using Xunit;

namespace BelreTra.Tests
{
    public class UtilTests
    {
        /// <summary>
        /// Both values are hex text decoded by HexStringToBytes: 32 hex characters give a 16-byte
        /// key and 16 give an 8-byte IV, the Triple DES block size.
        /// </summary>
        const string Key = "41424344454647483230313230323135", Iv = "3230313230323135";

        /// <summary>
        /// Pack = 1 removes alignment gaps, so the struct marshals to 1 + 2 + 4 + 4 = 11 bytes,
        /// which is the length the round-trip test expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Frame
        {
            public byte Head;
            public ushort Len;
            /// <summary>
            /// ByValArray marshals Sn inline as four bytes rather than as a reference; the test
            /// supplies exactly four.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)] public byte[] Sn;
            public int Amount;
        }

        [Fact]
        public void ConfigFileKeyIsAddedThenReplacedAndMissingKeysGiveDefaults()
        {
            string dir = Path.Combine(Path.GetTempPath(), "cfg" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(dir, "Proxy.config");
            Directory.CreateDirectory(dir);
            // The file starts with an empty appSettings, so the first UpdateConfig for each key
            // has to add it.
            File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings /></configuration>");
            try
            {
                Config.UpdateConfig(file, "SER_PORT", "14444");
                Config.UpdateConfig(file, "PRINT_ISAPP", "True");
                // Writing SER_PORT again must replace the value, so the reads below see 15555 and
                // not 14444.
                Config.UpdateConfig(file, "SER_PORT", "15555");
                Assert.Equal("15555", Config.GetConfigString(file, "SER_PORT"));
                Assert.Equal(15555, Config.GetConfigInt(file, "SER_PORT"));
                Assert.True(Config.GetConfigBool(file, "PRINT_ISAPP"));

                // A missing key gives null, 0 and false, and the unparsable "x1" also gives 0 and
                // false instead of throwing.
                Assert.Null(Config.GetConfigString(file, "NO_KEY"));
                Assert.Equal(0, Config.GetConfigInt(file, "NO_KEY"));
                Assert.False(Config.GetConfigBool(file, "NO_KEY"));
                Config.UpdateConfig(file, "BAD", "x1");
                Assert.Equal(0, Config.GetConfigInt(file, "BAD"));
                Assert.False(Config.GetConfigBool(file, "BAD"));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void HexConversionsKeepByteValuesAndRejectOddLengths()
        {
            // Parsing ignores letter case, and an odd digit count such as "1A2" returns null.
            Assert.Equal(new byte[] { 0x1A, 0x2B, 0xFF }, ConvertHelper.HexStringToBytes("1a2BFF"));
            Assert.Null(ConvertHelper.HexStringToBytes("1A2"));
            // The length overload pads with zero bytes up to 4, and returns null when the hex
            // holds 3 bytes but only 2 are allowed.
            Assert.Equal(new byte[] { 0x1A, 0x2B, 0, 0 }, ConvertHelper.HexStringToByte("1A2B", 4));
            Assert.Null(ConvertHelper.HexStringToByte("1A2B3C", 2));
            var bytes = new byte[] { 0x0A, 0x1B, 0xFF, 0x00 };
            Assert.Equal("0A1BFF00", ConvertHelper.BytesToHexString(bytes));
            // The third argument works as an exclusive end index: bytes 1 and 2 give "1BFF".
            Assert.Equal("1BFF", ConvertHelper.BytesToHexString(bytes, 1, 3));
            Assert.Equal("", ConvertHelper.BytesToHexString(null));
        }

        [Fact]
        public void BcdZeroPaddingAndDateTimeConversionsFollowTheirFormats()
        {
            // Decimal 45 puts digit 4 in the high nibble and 5 in the low one, giving 0x45. The
            // loop checks the round trip for every value from 0 to 99.
            Assert.Equal(0x45, ConvertHelper.ByteToBCD(45));
            for (byte b = 0; b < 100; b++)
                Assert.Equal(b, ConvertHelper.BCDToByte(ConvertHelper.ByteToBCD(b)));
            // RepairZero left-pads to the given width but never shortens longer input.
            Assert.Equal("00042", ConvertHelper.RepairZero("42", 5));
            Assert.Equal("123456", ConvertHelper.RepairZero("123456", 3));

            // Times are packed as HHMM or HHMMSS integers. The formatted output drops leading
            // zeros (905 becomes "9:5"), while parsing accepts zero-padded text.
            Assert.Equal("9:5", ConvertHelper.HMIntToTime(905));
            Assert.Equal(905, ConvertHelper.HMTimeToInt("09:05"));
            Assert.Equal("9:30:5", ConvertHelper.HMSIntToTime(93005));
            Assert.Equal(93005, ConvertHelper.HMSTimeToInt("09:30:05"));
            Assert.Equal("2024-1-5", ConvertHelper.DateIntToStr(20240105));
            Assert.Equal(20240105, ConvertHelper.DateStrToInt("2024-01-05"));
            // The transaction serial number starts with the 24-hour clock.
            Assert.StartsWith(DateTime.Now.ToString("yyMMddHH"), CommonHelper.GetTranSeqNo().ToString());
        }

        /// <summary>
        /// "中" is D6 D0 and "A" is 41, then zeros pad up to len. A len of 1 cuts "中文" inside its
        /// first character. "é" has no mapping and becomes '?' (3F).
        /// </summary>
        [Theory]
        [InlineData("中A", 4, "D6D04100")]
        [InlineData("中文", 1, "D6")]
        [InlineData("é", 2, "3F00")]
        public void Gb2312ToHexStringGivesGbkBytesPaddedOrCutToLength(string text, int len, string hex)
        {
            Assert.Equal(hex, ConvertHelper.Gb2312ToHexString(text, len));
        }

        [Fact]
        public void StructBytesRoundTripFollowsPackedLayout()
        {
            var frame = new Frame { Head = 0xAA, Len = 0x1234, Sn = new byte[] { 1, 2, 3, 4 }, Amount = 0x12345678 };
            byte[] bytes = ConvertObject.StructToBytes(frame);
            // On a little-endian host, Len 0x1234 is written as 34 12 and Amount as 78 56 34 12,
            // while Sn is copied in order.
            Assert.Equal(new byte[] { 0xAA, 0x34, 0x12, 1, 2, 3, 4, 0x78, 0x56, 0x34, 0x12 }, bytes);
            Assert.Equal(bytes, ConvertObject.StructToBytes(ConvertObject.BytesToStruct(bytes, typeof(Frame))));
            byte[] framed = new byte[] { 9, 9 }.Concat(bytes).ToArray();
            // The offset overload starts reading at index 2, so it skips the two leading 9 bytes.
            Assert.Equal(bytes, ConvertObject.StructToBytes(ConvertObject.BytesToStruct(framed, 2, typeof(Frame))));
        }

        /// <summary>
        /// This is the reference cipher. Zeros padding fills the input with 0x00 up to a multiple
        /// of 8, and the result is uppercase hex without dashes. ECB ignores the IV.
        /// </summary>
        static string Tdes(byte[] data, CipherMode mode)
        {
            using (var des = TripleDES.Create())
            {
                des.Key = ConvertHelper.HexStringToBytes(Key);
                des.IV = ConvertHelper.HexStringToBytes(Iv);
                des.Mode = mode;
                des.Padding = PaddingMode.Zeros;
                return BitConverter.ToString(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length)).Replace("-", "");
            }
        }

        [Fact]
        public void TripleDesMacUsesOnlyTheFirstLenBytesZeroPaddedAndRefusesOver1024()
        {
            byte[] buffer = Encoding.ASCII.GetBytes("0123456789ABCDEFGHIJ");
            // Only the first 13 of the 20 bytes are used, zero-padded to 16, which is two blocks.
            Assert.Equal(Tdes(buffer.Take(13).ToArray(), CipherMode.CBC), DESEncrypt.Encrypt(buffer, 13, Key, CipherMode.CBC, Iv));
            // 1024 bytes is a multiple of 8, so no padding is added and the ciphertext gives 2048
            // hex characters. At 1025 bytes the method returns an empty string instead.
            Assert.Equal(2048, DESEncrypt.Encrypt(new byte[1024], 1024, Key, CipherMode.CBC, Iv).Length);
            Assert.Equal("", DESEncrypt.Encrypt(new byte[1025], 1025, Key, CipherMode.CBC, Iv));
        }

        [Fact]
        public void TripleDesTextAndHexEncryptionDecryptBackToZeroPaddedBytes()
        {
            // The text is encoded as D5 C5 C8 FD before encryption, and the default mode matches
            // the ECB reference.
            string cipher = DESEncrypt.Encrypt("张三", Key);
            Assert.Equal(Tdes(new byte[] { 0xD5, 0xC5, 0xC8, 0xFD }, CipherMode.ECB), cipher);
            Assert.Equal(cipher, DESEncrypt.HexEncrypt("D5C5C8FD", Key));
            // Decrypt returns hex of the padded plaintext, so the four zero bytes added to reach 8
            // remain.
            Assert.Equal("D5C5C8FD00000000", DESEncrypt.Decrypt(cipher, Key));

            // The 9 bytes pad to 16, so seven zero bytes come back after decryption.
            string cbc = DESEncrypt.HexEncrypt("0102030405060708AA", Key, CipherMode.CBC);
            Assert.Equal(Tdes(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 0xAA }, CipherMode.CBC), cbc);
            Assert.Equal("0102030405060708AA00000000000000", DESEncrypt.Decrypt(cbc, Key, CipherMode.CBC));
        }

        [Fact]
        public void AesForVbDecryptsWhatItEncrypted()
        {
            // Only the round trip is checked; the ciphertext is never compared with a fixed value.
            string cipher = AESEncrypt.EncryptForVB("{\"accNo\":42,\"amt\":100}", "belretra");
            Assert.Equal("{\"accNo\":42,\"amt\":100}", AESEncrypt.DecryptForVB(cipher, "belretra"));
        }

        [Fact]
        public void HashesMatchKnownVectors()
        {
            // The 16-character MD5 form is the middle of the 32-character digest (characters 8 to
            // 23), and any other length gives "". MD5 and SHA256 return lowercase hex, SHA1
            // returns uppercase hex of the text encoded as gbk, and hmacSha256 returns Base64. A
            // null HMAC key behaves like an empty one.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Md5Helper.Encrypt("abc", 32));
            Assert.Equal("3cd24fb0d6963f7d", Md5Helper.Encrypt("abc", 16));
            Assert.Equal("", Md5Helper.Encrypt("abc", 8));
            Assert.Equal("66CB1675A06C10311F991AB9D6FB62407146F653", SHA1Encrypt.SHA1("中", "gbk"));
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", SHA256Helper.sha256("abc"));
            Assert.Equal("W9zBRr9gdU5qBCQmCJV1x1oAPwidJzmDnexYuWTsOEM=", SHA256Helper.hmacSha256("what do ya want for nothing?", "Jefe"));
            Assert.Equal(SHA256Helper.hmacSha256("abc", ""), SHA256Helper.hmacSha256("abc", null));
        }

        /// <summary>
        /// Port 0 makes the OS assign a free port, which is read back before the listener stops.
        /// </summary>
        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Answers every request with "method|query|body as hex|content type" until closed.
        static HttpListener StartEchoServer(string url)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The background thread does not keep the test process alive. When the using block
            // disposes the listener, GetContext throws and the empty catch ends the loop.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = listener.GetContext();
                        var body = new MemoryStream();
                        ctx.Request.InputStream.CopyTo(body);
                        // The query includes its '?'. A null content type joins as an empty field,
                        // which gives the trailing "|" in the expected replies.
                        byte[] reply = Encoding.UTF8.GetBytes(string.Join("|", ctx.Request.HttpMethod, ctx.Request.Url.Query,
                            BitConverter.ToString(body.ToArray()).Replace("-", ""), ctx.Request.ContentType));
                        ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void HttpMethodsGetAndPostReachTheServerWithTheirBodies()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/";
            using (StartEchoServer(url))
            {
                // A GET has no body and no content type, so those fields are empty. The string
                // Post sends UTF-8 JSON (中 is E4B8AD), and the byte Post sets no content type.
                Assert.Equal("GET|?sn=1||", HttpMethods.Get(url + "q?sn=1"));
                Assert.Equal("POST||7B226E223A22E4B8AD227D|application/json", HttpMethods.Post(url, "{\"n\":\"中\"}"));
                Assert.Equal("POST||0102FF|", HttpMethods.Post(url, new byte[] { 1, 2, 0xFF }));
            }
        }

        [Fact]
        public void HttpClientHelperCallsDeliverTheirBodiesAndReportFailures()
        {
            string url = "http://127.0.0.1:" + FreePort() + "/";
            using (StartEchoServer(url))
            {
                // The helper keeps the result of its last call, so each getResContent reflects the
                // call just before it. call decodes its hex argument into raw bytes, callSB sends
                // UTF-8 JSON, and callYL sends plain UTF-8 but switches to GET for an empty body.
                // After setMethod("GET"), callLTF appends its parameters as the query string.
                var http = new HttpClientHelper();
                Assert.True(http.call(url, "AA5502FF"));
                Assert.Equal("POST||AA5502FF|", http.getResContent());
                Assert.Equal(200, http.getResponseCode());
                Assert.True(http.callSB(url, "{\"n\":\"中\"}"));
                Assert.Equal("POST||7B226E223A22E4B8AD227D|application/json", http.getResContent());
                Assert.True(http.callYL(url, "中"));
                Assert.Equal("POST||E4B8AD|", http.getResContent());
                Assert.True(http.callYL(url, ""));
                Assert.Equal("GET|||", http.getResContent());
                http.setMethod("GET");
                Assert.True(http.callLTF(url + "pay", "a=1&b=2"));
                Assert.Equal("GET|?a=1&b=2||", http.getResContent());
                Assert.Equal("", http.getErrInfo());

                // A method that does not fit the call sends nothing and fails; the case is not significant.
                var fresh = new HttpClientHelper();
                Assert.False(fresh.callLTF(url + "pay", "a=1"));
                fresh.setMethod("post");
                Assert.True(fresh.call(url, "01"));
            }
            // Once the using block has ended, the server is gone, and the new port has no
            // listener. The call therefore fails and records a non-empty error.
            var refused = new HttpClientHelper();
            Assert.False(refused.call("http://127.0.0.1:" + FreePort() + "/", "01"));
            Assert.NotEqual("", refused.getErrInfo());
        }

        [Theory]
        [InlineData("IsNumeric", "-123", true)]
        [InlineData("IsNumeric", null, false)]
        [InlineData("IsInt", "+7", true)]
        [InlineData("IsInt", "3.0", false)]
        [InlineData("IsMoney", "12.", true)]
        [InlineData("IsMoney", "3.25", true)]
        [InlineData("IsMoney", "01", false)]
        [InlineData("IsMoney", "1.234", false)]
        [InlineData("IsMobilePhone", "13812345678", true)]
        [InlineData("IsMobilePhone", "23812345678", false)]
        [InlineData("IsYYYYMM", "202412", true)]
        [InlineData("IsYYYYMM", "202413", false)]
        public void ValidatorsAcceptOnlyTheirFormat(string validator, string value, bool expected)
        {
            // The validator is found by name and bound as a static string-to-bool method. The
            // cases show that money allows at most two decimals and no leading zero, mobile
            // numbers must start with 1, and month 13 is rejected.
            var check = (Func<string, bool>)Delegate.CreateDelegate(typeof(Func<string, bool>), typeof(CommonHelper).GetMethod(validator));
            Assert.Equal(expected, check(value));
        }

        [Fact]
        public void BufferAndListHelpersCompareTrimAndDeduplicate()
        {
            // Only the first n bytes are compared: with n = 2 the arrays are equal, and with n = 3
            // the result is -1 because 3 < 9.
            Assert.Equal(0, CommonHelper.MemoryCompare(new byte[] { 1, 2, 3 }, new byte[] { 1, 2, 9 }, 2));
            Assert.Equal(-1, CommonHelper.MemoryCompare(new byte[] { 1, 2, 3 }, new byte[] { 1, 2, 9 }, 3));
            Assert.Equal("1,2,3", CommonHelper.DelLastComma("1,2,3,"));
            // DelLastLength drops the last n characters, and null gives "". RemoveDup keeps the
            // first occurrence of each item in its original order.
            Assert.Equal("ABC", CommonHelper.DelLastLength("ABCDE", 2));
            Assert.Equal("", CommonHelper.DelLastLength(null, 2));
            Assert.Equal(new[] { "b", "a", "c" }, CommonHelper.RemoveDup(new[] { "b", "a", "b", "c", "a" }));
        }

        [Fact]
        public void ColumnCodesMapToNamesOrFallBackToDigits()
        {
            // Known codes map to fixed names, an unknown code falls back to its digits, and null
            // gives "".
            Assert.Equal("金额消费", ColumnDataFormat.FColumnDataForFType(10));
            Assert.Equal("99", ColumnDataFormat.FColumnDataForFType(99));
            Assert.Equal("", ColumnDataFormat.FColumnDataForFType(null));
            Assert.Equal("一卡通账户支付", ColumnDataFormat.FColumnDataForFPayType(0));
            Assert.Equal("", ColumnDataFormat.FColumnDataForFPayType(null));
            Assert.Equal("记账", ColumnDataFormat.FColumnDataForFPayMode(1));
            Assert.Equal("2", ColumnDataFormat.FColumnDataForFPayMode(2));
        }
    }
}
