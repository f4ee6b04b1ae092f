/*
 * Wraps a PDF loading failure and records once, at construction, whether its message mentions a
 * password.
 */
using AlbeLix.Helper;
using System;

namespace EasyPDF.Model
{
  public class PDFLoadingException : Exception
  {
    public bool IsPasswordException { get; }

    public PDFLoadingException(string message, Exception innerException) : base(message, innerException)
    {
      IsPasswordException = StringHelper.Contains(message, "password", StringComparison.OrdinalIgnoreCase);
    }
  }
}
