/*
 * Appends one line per message to a log file in the application's base folder, with the local time
 * to the millisecond and the level in brackets. A single instance and a lock serialize writes from
 * the threads of this process.
 */
using System;
using System.IO;

namespace MPenChartEditor.Util
{
    /// <summary>
    /// Writes time-stamped lines to MPenChartEditor.log beside the executable.
    /// </summary>
    public class LogService
    {
        public static LogService Instance { get; } = new LogService();

        private readonly object _lock = new object();
        private readonly string _logFilePathName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MPenChartEditor.log");

        private LogService()
        {
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        public void Error(Exception exception)
        {
            // Exception.ToString carries the type, message, inner exceptions and stack trace.
            Write("ERROR", exception.ToString());
        }

        private void Write(string level, string message)
        {
            try
            {
                lock (_lock)
                {
                    // AppendAllText opens, writes and closes the file on each call, and creates
                    // the file when it is absent.
                    File.AppendAllText(_logFilePathName, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
                }
            }
            catch (IOException)
            {
                // A log that cannot be written must not stop the program.
            }
        }
    }
}
