using System;
using System.IO;

namespace CamScan
{
    /// <summary>
    /// 日志：在程序目录下的 log.txt 追加带时间的行，写入失败不影响调用者
    /// </summary>
    public static class LogHelper
    {
        private static readonly object _lock = new object();

        public static void WriteLog(string msg)
        {
            Write("INFO", msg);
        }

        public static void WriteErrorLog(string msg)
        {
            Write("ERROR", msg);
        }

        private static void Write(string level, string msg)
        {
            try
            {
                // The lock serialises appends from the UI thread and worker threads, so lines do
                // not interleave.
                lock (_lock)
                {
                    // Any failure to write is swallowed, so logging never throws into the caller.
                    File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log.txt"),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + msg + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
