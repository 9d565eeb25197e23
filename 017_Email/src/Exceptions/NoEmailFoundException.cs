/*
 * Exception with a fixed message and no constructor that takes an inner exception.
 */
using System;

namespace Obverel.Services.Email.Common.Exceptions;

public class NoEmailFoundException : Exception
{
    public NoEmailFoundException() : base("No email was found on the mail server.")
    {
    }
}
