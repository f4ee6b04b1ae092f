/*
 * Shows the wait cursor for the lifetime of a using block. The constructor sets
 * Mouse.OverrideCursor to Wait, and Dispose sets it back to null. When a logger and a non-empty
 * description are given (the description defaults to the calling member's name), opening and
 * closing tags are logged at Info level.
 */
using System.Runtime.CompilerServices;
using System;
using System.Windows.Input;
using AbLog.Commons.Interfaces;

namespace EasyPDF.Helpers
{
    internal sealed class WaitCursor : IDisposable
    {
        private readonly IAbLog _log;

        private readonly string _description;

        public WaitCursor(IAbLog logger = null, [CallerMemberName]string description = null)
        {
            // Both are needed. Otherwise the logger stays unset and Dispose logs nothing either.
            if (logger != null && !string.IsNullOrEmpty(description))
            {
                _log = logger;
                _description = description;
                _log?.Info($"< {_description} >");
            }
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            _log?.Info($"</ {_description} >");
            Mouse.OverrideCursor = null;
        }
    }
}
