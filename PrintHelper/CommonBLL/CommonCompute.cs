/*
 * Small static helpers. They clamp an int in place, find the first match of a byte pattern in part
 * of a buffer, split a string into a caller-supplied list with optional empty-item removal, and
 * write debug lines that can carry a millisecond timestamp. The helpers keep no shared state.
 */
namespace PrintHelper.CommonBLL
    {
    /// <summary>
    /// 通用计算
    /// </summary>
    public static class CommonCompute
        {
        /// <summary>
        /// 把数值限制在[min,max]之间
        /// </summary>
        public static void SetInt32Range(ref int value, int min, int max)
            {
            // The min test runs first, so if min > max the result is max. For example, value 1
            // with min 5 and max 3 becomes 5, then 3.
            if (value < min)
                value = min;
            if (value > max)
                value = max;
            }

        /// <summary>
        /// 在buffer的前length个字节中,从start开始查找pattern,返回首次出现的位置,没有返回-1
        /// </summary>
        public static int IndexOfBytes(byte[] buffer, int length, int start, byte[] pattern)
            {
            if (buffer == null || pattern == null || pattern.Length < 1)
                return -1;
            // Clipping to buffer.Length keeps the scan inside the array even if the caller passes
            // a larger length.
            length = System.Math.Min(length, buffer.Length);
            // The last start tried is length minus the pattern length. With length 10 and a 3-byte
            // pattern, i runs up to 7.
            for (int i = start; i <= length - pattern.Length; i++)
                {
                int k = 0;
                while (k < pattern.Length && buffer[i + k] == pattern[k])
                    k++;
                if (k == pattern.Length)
                    return i;
                }
            return -1;
            }
        }

    /// <summary>
    /// 数据格式处理
    /// </summary>
    public static class DataFormatProcessor
        {
        /// <summary>
        /// 按分隔符拆分字符串到list,removeempty为true时去掉空项
        /// </summary>
        public static bool StringToList(string text, char separator, ref System.Collections.Generic.List<string> list, bool removeempty)
            {
            // A null list is replaced, and an existing one is cleared, so afterwards it holds only
            // this call's items, even on the false path.
            if (list == null)
                list = new System.Collections.Generic.List<string>();
            list.Clear();
            if (string.IsNullOrEmpty(text))
                return false;
            list.AddRange(text.Split(new char[] { separator }, removeempty ? System.StringSplitOptions.RemoveEmptyEntries : System.StringSplitOptions.None));
            // With removeempty true, text such as ",," leaves no items and returns false; without
            // it, the same text gives three empty items.
            return list.Count > 0;
            }
        }

    /// <summary>
    /// 调试输出
    /// </summary>
    public static class DebugHelper
        {
        /// <summary>
        /// 输出一行调试信息,withtime为true时带时间
        /// </summary>
        public static void Print(string msg, bool withtime)
            {
            // The time prefix ends in a space, so it is separated from the message.
            System.Diagnostics.Debug.WriteLine(withtime ? System.DateTime.Now.ToString("HH:mm:ss.fff ") + msg : msg);
            }
        }
    }
