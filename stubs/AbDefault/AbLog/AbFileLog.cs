// Stand-in for the maker's application framework (AbLog): a log written to a text file.
using System;
using System.IO;
using AbLog.Commons;
using AbLog.Commons.Interfaces;

namespace AbLog
{
    /// <summary>
    /// Appends one line per entry (time, level, message, then the exception if any) to a file.
    /// Entries written after Dispose are dropped.
    /// </summary>
    public class AbFileLog : IAbLog, IDisposable
    {
        private readonly object _lock = new object();
        private StreamWriter _writer;

        public AbFileLog(string filePath)
        {
            _writer = new StreamWriter(new FileStream(filePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
        }

        public void Debug(object message, Exception exception = null)
        {
            Write(LogLevel.Debug, message?.ToString(), exception);
        }

        public void Info(string message, Exception exception = null)
        {
            Write(LogLevel.Info, message, exception);
        }

        public void Warn(string message, Exception exception = null)
        {
            Write(LogLevel.Warn, message, exception);
        }

        public void Error(string message, Exception exception = null)
        {
            Write(LogLevel.Error, message, exception);
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _writer?.Dispose();
                _writer = null;
            }
        }

        private void Write(LogLevel level, string message, Exception exception)
        {
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}";
            if (exception != null)
                line += Environment.NewLine + exception;

            lock (_lock)
            {
                _writer?.WriteLine(line);
            }
        }
    }
}
