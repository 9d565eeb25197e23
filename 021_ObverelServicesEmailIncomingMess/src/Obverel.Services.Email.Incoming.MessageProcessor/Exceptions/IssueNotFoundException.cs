/*
 * Exception whose own Message property hides Exception.Message. The parameterless constructor
 * passes an empty message to the base and leaves this property unset.
 */
using System;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Exceptions
{
    public class IssueNotFoundException : Exception
    {
        public string Message { get; }

        public IssueNotFoundException() : base(string.Empty)
        {
            // Intentionally Blank
        }

        public IssueNotFoundException(string message) : base(message)
        {
            Message = message;
        }

        public IssueNotFoundException(string message, Exception inner) : base(message, inner)
        {
            Message = message;
        }
    }
}
