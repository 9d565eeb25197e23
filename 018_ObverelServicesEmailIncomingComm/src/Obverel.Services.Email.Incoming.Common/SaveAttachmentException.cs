/*
 * Exception for attachment save failures whose Message returns the text passed to its
 * constructors.
 */
using System;

namespace Obverel.Services.Email.Incoming.Common
{
  // See: https://stackoverflow.com/questions/12406417/catch-exception-for-file-already-exists
  public class SaveAttachmentException : Exception
  {
    /// <summary>
    /// This getter-only override replaces the base Message, and the parameterless constructor does
    /// not assign it.
    /// </summary>
    public override string Message { get; }

    public SaveAttachmentException()
      : base(string.Empty)
    {
    }

    public SaveAttachmentException(string message)
        : base (message)
    {
      this.Message = message;
    }

    public SaveAttachmentException(string message, Exception inner)
        : base(message, inner)
    {
      this.Message = message;

    }
  }
}
