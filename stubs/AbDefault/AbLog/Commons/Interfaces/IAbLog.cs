// Stand-in for the maker's application framework (AbLog): the log every part of EasyPDF writes to.
using System;

namespace AbLog.Commons.Interfaces
{
    /// <summary>
    /// Writes messages of four levels, each with an optional exception.
    /// </summary>
    public interface IAbLog
    {
        void Debug(object message, Exception exception = null);

        void Info(string message, Exception exception = null);

        void Warn(string message, Exception exception = null);

        void Error(string message, Exception exception = null);
    }
}
