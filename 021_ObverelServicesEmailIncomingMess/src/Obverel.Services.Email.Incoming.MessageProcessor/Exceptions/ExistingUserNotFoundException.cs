/*
 * Exception carrying a message, exposed both through the base exception and through its own
 * Message property, which hides Exception.Message when read through this type.
 */
using System;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Exceptions
{
    public class ExistingUserNotFoundException : Exception
    {
        public string Message { get; }

        public ExistingUserNotFoundException(string message) : base(message)
        {
            Message = message;
        }

        public ExistingUserNotFoundException(string message, Exception inner) : base(message, inner)
        {
            Message = message;
        }
    }
}
