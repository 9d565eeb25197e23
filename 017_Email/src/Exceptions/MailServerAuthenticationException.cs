/*
 * Exception for a failed mail server sign-in, thrown for example when a Microsoft application
 * cannot be found; it can wrap the cause.
 */
using System;

namespace Obverel.Services.Email.Common.Exceptions;

public class MailServerAuthenticationException : Exception
{
    public MailServerAuthenticationException(string message) : base(message)
    {
    }

    public MailServerAuthenticationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
