using AlbeLix.Helper;
using System;

namespace EasyPDF.Model
{
    /// <summary>
    /// Exception that represents an error while attempting to open a PDF file.
    /// </summary>
    public class PdfLoadingException : Exception
    {
        /// <summary>
        /// <c>true</c> if the exception is caused by a password requirement, otherwise <c>false</c>
        /// </summary>
        public bool IsPasswordException { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">exception message</param>
        /// <param name="innerException">inner exception (optional)</param>
        public PdfLoadingException(string message, Exception innerException) : base(message, innerException)
        {
            // The password flag is inferred only from the message text, so a reworded message from
            // the PDF engine changes it; the match ignores case, so "Password" and "PASSWORD" both
            // count.
            IsPasswordException = message.Contains("password", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="innerException">inner exception</param>
        public PdfLoadingException(Exception innerException) : 
            this(innerException.Message, innerException)
        {
        }
    }
}
