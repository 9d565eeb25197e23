/*
 * Message-only exception that GlobalExceptionHandler turns into a 500 response showing its
 * message.
 */
using System;

namespace Obverel.API.Infrastructure
{
    [Serializable]
    public class UserExecutionContextInvalidException : Exception
    {
        public UserExecutionContextInvalidException(string message)
            : base(message)
        { }
    }
}
