/*
 * Exception that carries only a message, raised when a refresh token cannot be found.
 */
using System;

namespace Obverel.Services.Email.Incoming.EmailRetriever.Retrievers.Exceptions
{
    public class RefreshTokenNotFoundException : Exception
    {
        public RefreshTokenNotFoundException(string message) : base(message)
        {
        }
    }
}
