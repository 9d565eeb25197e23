/*
 * Exception for an OAuth provider that cannot be found; the message and any inner exception are
 * passed on to Exception.
 */
using System;

namespace Obverel.Services.Email.Common.Exceptions;

public class OAuthProviderNotFoundException : Exception
{
    public OAuthProviderNotFoundException(string message) : base(message)
    {
    }

    public OAuthProviderNotFoundException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
