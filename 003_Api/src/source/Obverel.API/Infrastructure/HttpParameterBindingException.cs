/*
 * Serializable exception that carries only a message, passed to Exception.
 */
using System;

namespace Obverel.API.Infrastructure
{
    [Serializable]
    public class HttpParameterBindingException : Exception
    {
        public HttpParameterBindingException(string message)
            : base(message)
        { }
    }
}
