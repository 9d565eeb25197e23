/*
 * Exception whose Message property hides Exception.Message and holds the same text.
 */
using System;

namespace Obverel.Services.Email.Incoming.MessageProcessor
{
    public class ActiveDirectoryResultException : Exception
    {
        public new string Message { get; }

        public ActiveDirectoryResultException(string message) : base(message)
        {
            Message = message;
        }
    }
}
