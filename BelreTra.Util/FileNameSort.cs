/*
 * Orders strings naturally through the Windows Shlwapi StrCmpLogicalW function, which compares
 * runs of digits as numbers, so "file2" sorts before "file10".
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace BelreTra.Util
{
    /// <summary>
    /// 文件名自然顺序排序
    /// 调用StrCmpLogicalW()函数。
    /// </summary>
    public class FileNameSort : IComparer
    {
        [DllImport("Shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(String param1, String param2);

        #region IComparer Members

        public int Compare(object name1, object name2)
        {
            // Nulls sort first. Other objects are compared by their ToString() text.
            if (null == name1 && null == name2) return 0;
            if (null == name1) return -1;
            if (null == name2) return 1;

            return StrCmpLogicalW(name1.ToString(), name2.ToString());
        }

        #endregion
    }
}
