/*
 * Exception for the case where no server is available, with the three usual constructors passing
 * message and inner exception to the base Exception.
 */
using System;

namespace Obverel.Domain.Business.ActiveDirectory.Exceptions
{
    [Serializable]
    public class NoServerAvailableException : Exception
    {
        public NoServerAvailableException()
        {
        }

        public NoServerAvailableException(string message) : base(message)
        {
        }

        public NoServerAvailableException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
