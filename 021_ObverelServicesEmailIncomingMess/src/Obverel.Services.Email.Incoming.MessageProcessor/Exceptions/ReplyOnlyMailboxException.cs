/*
 * Exception whose own Message property, set by both constructors, hides Exception.Message when
 * read through this type.
 */
using System;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Exceptions
{
    public class ReplyOnlyMailboxException : Exception
    {
        public string Message { get; }

        public ReplyOnlyMailboxException(string message) : base(message)
        {
            Message = message;
        }

        public ReplyOnlyMailboxException(string message, Exception inner) : base(message, inner)
        {
            Message = message;
        }
    }
}
