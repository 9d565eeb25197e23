/*
 * Exception type for a license key judged invalid; it offers the usual message and inner-exception
 * constructors plus a serialization constructor, and adds no members.
 */
using System;
using System.Runtime.Serialization;

namespace Obverel.Domain.Licensing.Common.Exceptions;

[Serializable]
public class InvalidLicenseKeyException : Exception
{
    public InvalidLicenseKeyException(SerializationInfo info, StreamingContext context)
    {
    }

    public InvalidLicenseKeyException()
    {
    }

    public InvalidLicenseKeyException(string message)
        : base(message)
    {
    }

    public InvalidLicenseKeyException(string message, Exception inner)
        : base(message, inner)
    {
    }
}
