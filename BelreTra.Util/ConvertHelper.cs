/*
 * Converts between text, hex strings, BCD bytes, packed date and time integers, and raw numeric
 * bytes. The methods keep no state. GetCurDateTimeBCD builds on ByteToBCD, and HexStringToBytes
 * reverses BytesToHexString. The hex parsers return null on any failure instead of throwing, while
 * the time and date parsers throw on malformed input.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace BelreTra.Util
{
    public static class ConvertHelper
    {
        #region ETC卡写卡转换
        /// <summary>
        /// 在字符串左侧补"0"至指定长度
        /// </summary>
        /// <param name="text"></param>
        /// <param name="limitedLength"></param>
        /// <returns></returns>
        public static string RepairZero(string text, int limitedLength)
        {
            string strZero = "";
            // Pads on the left, so "7" with length 3 gives "007". Text that is already
            // limitedLength long or longer skips the loop and comes back unchanged, never cut.
            for (int i = 0; i < limitedLength - text.Length; i++)
            {
                strZero += "0";
            }
            strZero += text;

            return strZero;
        }
        #endregion

        #region 十六进制字符串转换为byte[]数组
        /// <summary>
        /// 十六进制字符串转换为byte[]数组
        /// </summary>
        /// <param name="hexString">十六进制字符串</param>
        /// <returns>转换后的byte[]数组</returns>
        public static byte[] HexStringToBytes(string hexString)
        {
            try
            {
                if (hexString.Length % 2 != 0)
                    hexString += " ";
                byte[] returnBytes = new byte[hexString.Length / 2];
                // Each byte comes from the two hex characters at i*2, in either case, so "0aFF"
                // gives {0x0A, 0xFF}. Any exception, including from a null input or a non-hex
                // pair, is caught and turned into a null result.
                for (int i = 0; i < returnBytes.Length; i++)
                    returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
                return returnBytes;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// 十六进制字符串转换为byte[]数组
        /// </summary>
        /// <param name="hexString">十六进制字符串</param>
        /// <returns>转换后的byte[]数组</returns>
        public static byte[] HexStringToByte(string hexString, long byteLen)
        {
            try
            {
                if (hexString.Length % 2 != 0)
                    hexString += " ";
                // The result always has byteLen bytes. Input pairs fill it from index 0 and the
                // rest stay zero, so "12" with byteLen 3 gives {0x12, 0, 0}. More pairs than
                // byteLen overrun the array, and the catch turns that into null.
                byte[] returnBytes = new byte[byteLen];
                for (int i = 0; i < hexString.Length / 2; i++)
                    returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
                return returnBytes;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 字节数组转换为十六进制字符串
        /// </summary>
        /// <param name="InBytes">要转换的字节数组</param>
        /// <returns></returns>
        public static string BytesToHexString(byte[] bytes)
        {
            string HexStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // X2 writes two upper-case hex digits per byte, so {0x0A, 0xFF} gives "0AFF".
                    // A null array gives an empty string.
                    HexStr += bytes[i].ToString("X2");
                }
            }
            return HexStr;
        }

        public static string BytesToHexString(byte[] bytes,int iStartIndex,int iEndIndex)
        {
            string HexStr = "";
            if (bytes != null)
            {
                // iStartIndex is included and iEndIndex is excluded, so (bytes, 1, 3) converts
                // bytes 1 and 2.
                for (int i = iStartIndex; i < iEndIndex; i++)
                {
                    HexStr += bytes[i].ToString("X2");
                }
            }
            return HexStr;
        }

        /// <summary>
        /// GBK转16进制，并按长度规范
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string Gb2312ToHexString(string str, int len)
        {
            string temp = "";
            char c;
            byte[] bytes;
            byte[] b;
            foreach (char item in str)
            {
                c = item;

                // Only characters from U+4E00 to U+9FA5 go through Encoding.Default, whose code
                // page depends on the system and runtime. Every other character takes one ASCII
                // byte, and a non-ASCII character becomes '?' (0x3F).
                if (Regex.Match(c.ToString(), @"[\u4e00-\u9fa5]").Success)
                //汉字
                {
                    bytes = Encoding.Default.GetBytes(c.ToString());//将汉字转换成字节
                    foreach (byte i in bytes)
                    {
                        temp += i.ToString("X2");
                    }
                }
                else
                //Acsii码和数字
                {
                    b = Encoding.ASCII.GetBytes(c.ToString());//将Acsii码和数字转换成byte
                    temp += b[0].ToString("X2");

                }
            }

            // The result is fixed at len bytes, which is len*2 hex digits. For example, "A1" with
            // len 4 encodes to "4131" and is padded to "41310000". Longer text is cut at len*2
            // digits, which can split a multi-byte character.
            if (temp.Length > (len * 2))//超过长度则截取
            {
                temp = temp.Substring(0, len * 2);
            }
            else//不超过长度则补入"0"
            {
                temp = temp.PadRight(len * 2, '0'); 

            }

            return temp;
        }


        /// <summary> 
        /// 10进制转BCD 
        /// </summary> 
        /// <param name="b">10进制数据</param> 
        /// <returns>BCD数据</returns> 
        public static byte ByteToBCD(byte b)
        {
            // Puts the tens digit in the high nibble and the units digit in the low nibble, so 45
            // gives 0x45. Only inputs from 0 to 99 give valid BCD; 123 gives 12<<4|3, which is
            // 0xC3.
            byte temp1 = (byte)(b / 10);
            byte temp2 = (byte)(b % 10);
            return (byte)((temp1 << 4) | temp2);
        }
        /// <summary> 
        /// BCD转10进制 
        /// </summary> 
        /// <param name="b">BCD数据</param> 
        /// <returns>10进制数据</returns> 
        public static byte BCDToByte(byte b)
        {
            // Reverses ByteToBCD: 0x45 gives 4*10+5, which is 45. Nibbles above 9 are not checked.
            byte temp1 = (byte)((b >> 4) & 0x0f);
            byte temp2 = (byte)(b & 0x0f);
            return (byte)(temp1 * 10 + temp2);
        }

        public static byte[] GetCurDateTimeBCD()
        {
            // Builds seven BCD bytes from local time: a fixed century of 20, then the two-digit
            // year, month, day, hour, minute and second. A month of 12 is stored as 0x12. Years
            // outside 2000 to 2099 do not fit the year byte.
            byte[] bBCD = new byte[7];
            DateTime now = DateTime.Now;
            bBCD[0] = ConvertHelper.ByteToBCD(20);
            bBCD[1] = ConvertHelper.ByteToBCD((byte)(now.Year - 2000));
            bBCD[2] = ConvertHelper.ByteToBCD((byte)now.Month);
            bBCD[3] = ConvertHelper.ByteToBCD((byte)now.Day);
            bBCD[4] = ConvertHelper.ByteToBCD((byte)now.Hour);
            bBCD[5] = ConvertHelper.ByteToBCD((byte)now.Minute);
            bBCD[6] = ConvertHelper.ByteToBCD((byte)now.Second);
            return bBCD;
        }

        /// <summary>
        /// 将表示时间的长度为4的整数转换为如HH：MM格式的字符串
        /// </summary>
        /// <param name="int_time"></param>
        /// <returns></returns>
        public static string HMIntToTime(int int_time)
        {
            // Splits HHMM with /100 and %100, so 930 gives "9:30". Neither part is zero-padded, so
            // 905 gives "9:5".
            int temp = int_time / 100;
            return temp.ToString() + ":" + (int_time % 100).ToString();
        }

        /// <summary>
        /// 将HH：MM格式的时间串转换为表示时间的长度为4的整数 
        /// </summary>
        /// <param name="str_time"></param>
        /// <returns></returns>
        public static int HMTimeToInt(string str_time)
        {
            // Reads hours at positions 0 and 1 and minutes at positions 3 and 4, so "09:30" gives
            // 9*100+30, which is 930. Shorter text throws, and so do non-digit characters.
            return Int32.Parse(str_time.Substring(0, 2)) * 100 + Int32.Parse(str_time.Substring(3, 2));
        }

        /// <summary>
        /// 将表示时间的长度为6的整数转换为如HH：MM：SS格式的字符串
        /// </summary>
        /// <param name="int_time"></param>
        /// <returns></returns>
        public static string HMSIntToTime(int int_time)
        {
            string outstr = "";
            // Splits HHMMSS with /10000, then /100, then takes the remainder, so 93005 gives
            // "9:30:5" with no zero-padding.
            outstr = outstr + (int_time / 10000).ToString();
            int_time %= 10000;
            outstr = outstr + ":" + (int_time / 100).ToString();
            int_time %= 100;
            outstr = outstr + ":" + (int_time).ToString();
            return outstr;
        }

        /// <summary>
        /// 将HH：MM：SS格式的时间串转换为表示时间的长度为6的整数
        /// </summary>
        /// <param name="str_time"></param>
        /// <returns></returns>
        public static int HMSTimeToInt(string str_time)
        {
            // Reads two-digit fields at positions 0, 3 and 6, so "09:30:05" gives
            // 9*10000+30*100+5, which is 93005.
            return Int32.Parse(str_time.Substring(0, 2)) * 10000 + Int32.Parse(str_time.Substring(3, 2)) * 100 + Int32.Parse(str_time.Substring(6, 2));
        }

        /// <summary>
        /// 将表示日期的长度为8的整数转换为如YYYY-MM-DD格式的字符串
        /// </summary>
        /// <param name="int_date"></param>
        /// <returns></returns>
        public static string DateIntToStr(int int_date)
        {
            string outstr = "";
            // Uses the same digit split as HMSIntToTime, with '-' between the parts. No calendar
            // check is made, so 12345678 gives "1234-56-78".
            outstr = outstr + (int_date / 10000).ToString();
            int_date %= 10000;
            outstr = outstr + "-" + (int_date / 100).ToString();
            int_date %= 100;
            outstr = outstr + "-" + (int_date).ToString();
            return outstr;
        }

        /// <summary>
        /// 将YYYY-MM-DD格式的日期串转换为表示日期的长度为8的整数
        /// </summary>
        /// <param name="str_date"></param>
        /// <returns></returns>
        public static int DateStrToInt(string str_date)
        {
            // Convert.ToDateTime parses with the current culture, so it accepts any date text that
            // culture allows. The result is year*10000+month*100+day.
            DateTime time = Convert.ToDateTime(str_date);
            return time.Year * 10000 + time.Month * 100 + time.Day;
        }

        /// <summary>
        /// Convert byte array to Int32 value.
        /// </summary>
        /// <param name="data">byte array</param>
        /// <returns>Int32 value</returns>
        public static int BytesToInt32(byte[] data, int begindex = 0, int size = 4)
        {
            // Copies size bytes from begindex into a zeroed four-byte buffer, so a size below 4
            // leaves the high bytes zero. For example, {0x01, 0x02} with size 2 gives 513 on a
            // little-endian machine. Data shorter than size returns 0.
            if (data.Length < size)
                return 0;

            int rets = 0;

            //安卓上修改，兼容当前win32库的方法
            if (data.Length >= size)
            {
                byte[] d = new byte[4];
                System.Buffer.BlockCopy(data, begindex, d, 0, size);
                rets = BitConverter.ToInt32(d, 0);
            }
            return rets;
        }
        #region 数值与byte数组间的转换
        /// <summary>
        /// 将uint32转换为byte数组
        /// </summary>
        /// <param name="num">uint32值</param>
        /// <returns>byte数组</returns>
        public static byte[] Int32ToBytes(uint num)
        {
            // BitConverter follows the machine's byte order, so on little-endian hardware the
            // value 1 becomes {1, 0, 0, 0}. Int16ToBytes returns two bytes.
            return BitConverter.GetBytes(num);
        }
        /// <summary>
        /// 将uint16转换为byte数组
        /// </summary>
        /// <param name="num">uint16值</param>
        /// <returns>byte数组</returns>
        public static byte[] Int16ToBytes(ushort num)
        {
            return BitConverter.GetBytes(num);
        }
        #endregion
        #endregion
    }
    }
