/*
 * Exception for a mail server that cannot be found; the message and any inner exception are passed
 * on to Exception.
 */
using System;

namespace Obverel.Services.Email.Common.Exceptions;

public class ServerNotFoundException : Exception
{
    public ServerNotFoundException(string message) : base(message)
    {
    }

    public ServerNotFoundException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
