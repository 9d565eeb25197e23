/*
 * Thrown by GraphServiceClientFactory when stored secure data cannot be decrypted; takes a message
 * and optionally an inner exception.
 */
using System;

namespace Obverel.Services.Email.Common.Exceptions;

public class SecureDataNotFoundException : Exception
{
    public SecureDataNotFoundException(string message) : base(message)
    {
    }

    public SecureDataNotFoundException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
