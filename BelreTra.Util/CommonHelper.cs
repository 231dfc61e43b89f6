using System;  
using System.Collections.Generic;  
using System.Text;  
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Linq;  
using System.Linq.Expressions;  
using System.Diagnostics;
using System.Threading;
namespace BelreTra.Util
{
    /// <summary>
    /// 常用公共处理类
    /// </summary>
    public static  class CommonHelper
    {
        #region 计算执行时间
        /// <summary>
        /// Returns an already running stopwatch. Pass it to TimerEnd to stop it and read the
        /// elapsed milliseconds as text.
        /// </summary>
        public static Stopwatch TimerStart()
        {
            Stopwatch watch=new Stopwatch();
            watch.Reset();
            watch.Start();
            return watch;
        }

        public static string TimerEnd( Stopwatch watch)
        {
            watch.Stop();
            return watch.ElapsedMilliseconds+"";
        }
        #endregion


        #region 去除数组中的重复值
        /// <summary>
        /// Keeps the first occurrence of each value in input order. Because Contains scans the
        /// list, cost grows with the square of the array length.
        /// </summary>
        public static string[] RemoveDup(string[] values)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < values.Length; i++)
            {
                if (!list.Contains(values[i]))
                    list.Add(values[i]);
            }
            return list.ToArray();
        }
        #endregion


        /// <summary>
        /// 生成编码
        /// </summary>
        /// <returns></returns>
        public static string CreateNo()
        {
            Random rad = new Random(Guid.NewGuid().GetHashCode());

            // Next(1000, 10000) gives 1000 to 9999, so the code is always 14 timestamp digits plus
            // 4 digits, 18 characters. Each Random gets its own seed, so calls in quick succession
            // do not repeat the same suffix.
            string strRnd = rad.Next(1000, 10000).ToString();

            return DateTime.Now.ToString("yyyyMMddHHmmss") + strRnd;
        }


        /// <summary>
        /// 生成n位数随机数
        /// </summary>
        /// <param name="codeNum">生成长度</param>
        /// <returns></returns>
        public static string RndNum(int codeNum)
        {
            // A negative codeNum throws here. Zero returns an empty string.
            StringBuilder sb = new StringBuilder(codeNum);
            Random rand = new Random();
            for (int i = 1; i < codeNum + 1; i++)
            {
                int t = rand.Next(10);
                sb.AppendFormat("{0}", t);
            }
            return sb.ToString();
        }


        /// <summary>
        /// 去除最后字符 
        /// </summary>
        public static string DelLastComma(string str)
        {
            // Drops the last comma and everything after it. Without a comma, LastIndexOf is -1 and
            // Substring throws.
            return str.Substring(0, str.LastIndexOf(","));
        }

        /// <summary>
        /// 去除最后字符 
        /// </summary>
        public static string DelLastChar(string str,string strchar)
        {
            // Cuts at the last occurrence of strchar and drops the rest. Substring throws if
            // strchar is not found.
            return str.Substring(0, str.LastIndexOf(strchar));
        }



        /// <summary>
        /// 去除后N长度的字符串
        /// </summary>
        /// <param name="str"></param>
        /// <param name="Length"></param>
        /// <returns></returns>
        public static string DelLastLength(string str, int Length)
        {
            if (string.IsNullOrEmpty(str))
                return "";
            // Length must be between 0 and str.Length, or Substring throws. For example, "ABCDE"
            // with 2 gives "ABC".
            return str.Substring(0, str.Length - Length);
        }


        #region 内存比较 MemoryCompare
        /// <summary>
        /// MemoryCompare 函数比较数据的缓冲区。
        /// </summary>
        /// <param name="b1">初始化数据缓冲指.</param>
        /// <param name="b2">数据缓冲区比较指针.</param>
        /// <param name="len">字节长度比较.</param>
        public static int MemoryCompare(byte[] b1, byte[] b2, int len)
        {
            // Reports only equal or not equal: 0 when the first len bytes match, -1 otherwise.
            // Both arrays need at least len bytes.
            for (int i = 0; i < len; i++)
            {
                if (b1[i] != b2[i])
                {
                    return -1;
                }
            }

            return 0;
        }
        #endregion

        #region 获取交易流水号
        /// <summary>
        /// The value is 14 clock digits plus 4 random digits (0001 to 9999), 18 digits in total,
        /// which fits in a long (maximum 19 digits). The hour is on the 24-hour clock.
        /// </summary>
        public static long GetTranSeqNo()
        {
            System.Threading.Thread.Sleep(10); //进程休息10毫秒，以取得系统毫秒在开始使用 
            // ff,是两位毫秒的意思
            //DateTime.Now.ToString("yyMMddHHmmssff") 得出日期编号；
            // new Random(Guid.NewGuid().GetHashCode()).Next(1, 10000).ToString("0000") 得出一个四位随机数；
            return long.Parse(DateTime.Now.ToString("yyMMddHHmmssff") + new Random(Guid.NewGuid().GetHashCode()).Next(1, 10000).ToString("0000"));
        }
        #endregion



        /// <summary>
        /// 获取指定长度的Hex随机码
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string GetRandomHexString(int length)
        {
            // The 4 cryptographic bytes only seed System.Random, and every character comes from
            // that Random. A length of 0 or less returns null, because G starts as null.
            Byte[] r = new Byte[4];
            System.Security.Cryptography.RNGCryptoServiceProvider rdg = new System.Security.Cryptography.RNGCryptoServiceProvider();
            rdg.GetBytes(r);
            System.Random ra = new System.Random(BitConverter.ToInt32(r, 0));
            string G = null;
            string GG = "";
            GG = GG + "0123456789";
            GG = GG + "ABCDEF";
            for (int i = 0; i < length; i++)
            {
                // Picks one of 16 uppercase hex characters.
                G = G + GG.Substring(ra.Next(0, GG.Length), 1); //这里一次获取一个随机的字符保存到一个名为G的变量中                
            }  
            return G;
        }


        #region 数据类型的判断
        /// <summary>  
        /// 判断一个值是否是数字类型  
        /// </summary>  
        /// <param name="value"></param>  
        /// <returns></returns>  
        public static bool IsNumeric(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            // An optional sign followed by one or more digits. There is no length limit, so a
            // match does not mean the value fits in int or long.
            return Regex.IsMatch(value, @"^[-+]?\d+$");
        }
        /// <summary>  
        /// 判断一个值是否是int类型  
        /// </summary>  
        /// <param name="value"></param>  
        /// <returns></returns>  
        public static bool IsInt(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            // An optional sign followed by one or more digits. Int32 range is not checked.
            return Regex.IsMatch(value, @"^[+-]?\d+$");
        }
        /// <summary>  
        /// 判断一个值是否是金额  
        /// </summary>  
        /// <param name="value"></param>  
        /// <returns></returns>  
        public static bool IsMoney(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            // The integer part is 0 or 1 to 10 digits with no leading zero, followed by an
            // optional bare dot or 1 to 2 decimals. "12.", "0.5" and "3.25" match; "01", "-1" and
            // "1.234" do not.
            return Regex.IsMatch(value, @"^([1-9]\d{0,9}|0)([.]?|(\.\d{1,2})?)$");
        }
        /// <summary>  
        /// 判断一个值是否是手机号  
        /// </summary>  
        /// <param name="value"></param>  
        /// <returns></returns>  
        public static bool IsMobilePhone(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            // Exactly 11 digits, the first being 1.
            string Expression = @"^1[0123456789]\d{9}$";
            if (Regex.IsMatch(value, Expression))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>  
        /// 判断一个值是否是年月(yyyyMM)  
        /// </summary>  
        /// <param name="value"></param>  
        /// <returns></returns>  
        public static bool IsYYYYMM(string value)
        {
            if (string.IsNullOrEmpty(value)) return false;
            // Year 1000 to 2999 followed by month 01 to 12. Days are not checked.
            return Regex.IsMatch(value, @"^[12]\d{3}(0[1-9]|1[0-2])$");
        }


        #endregion

    }
}
