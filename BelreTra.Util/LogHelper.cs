/*
 * Appends one timestamped line per call, tagged INFO or ERROR, to Log/yyyyMMdd.log under the
 * application base directory. A lock serialises writes within the process, and any failure to
 * write is swallowed.
 */
using System;
using System.IO;

namespace BelreTra.Loger
{
    /// <summary>
    /// 日志：每次调用写一行带时间的记录，按日期写入运行程序目录下的 Log 文件夹
    /// </summary>
    public static class LogHelper
    {
        private static readonly object _lock = new object();

        public static void WriteLogInfo(string msg)
        {
            WriteLog("INFO", msg);
        }

        /// <summary>
        /// ex.ToString() includes the exception type, message and stack trace.
        /// </summary>
        public static void WriteLogError(Exception ex)
        {
            WriteLog("ERROR", ex.ToString());
        }

        private static void WriteLog(string level, string msg)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            lock (_lock)
            {
                try
                {
                    // Runs on every call and does nothing when the folder already exists, so a
                    // deleted Log folder is recreated.
                    Directory.CreateDirectory(dir);
                    // DateTime.Now is read twice, so a line written right at midnight can carry a
                    // timestamp from a different day than its file name.
                    File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + msg + Environment.NewLine);
                }
                catch
                {
                    // 日志写不进（被别的进程占用、目录无权限）时不影响调用方
                }
            }
        }
    }
}
