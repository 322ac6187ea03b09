/*
 * Each call opens the file, appends one line and closes it again, under a lock on the single
 * instance, so lines from different threads never interleave.
 */
using System;
using System.IO;

namespace ClientApp.Client
{
    /// <summary>
    /// Appends timestamped lines to VOIPClient.log in the working folder; every thread shares it.
    /// </summary>
    public class VOIPLogging
    {
        private const string LogFile = "VOIPClient.log";
        private static readonly VOIPLogging instance = new VOIPLogging();

        public static VOIPLogging getInstance()
        {
            return instance;
        }

        public void WriteLog(string type, string message)
        {
            lock (this)
            {
                try
                {
                    // An IOException drops the line instead of reaching the caller.
                    File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + type + " " + message + Environment.NewLine);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
