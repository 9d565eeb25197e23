/*
 * Internal exception that overrides Message with its own property, so every reader, including
 * through an Exception reference, gets the value set here. The parameterless constructor leaves
 * that value null.
 */
using System;

namespace Obverel.Services.Email.Incoming.MessageProcessor.Exceptions
{
    class UserDoesNotHavePermissionException : Exception
    {
        public override string Message { get; }

        public UserDoesNotHavePermissionException() :base(string.Empty)
        {
            // Intentionally Blank
        }

        public UserDoesNotHavePermissionException(string message) : base(message)
        {
            Message = message;
        }

        public UserDoesNotHavePermissionException(string message, Exception inner) : base(message, inner)
        {
            Message = message;
        }
    }
}
