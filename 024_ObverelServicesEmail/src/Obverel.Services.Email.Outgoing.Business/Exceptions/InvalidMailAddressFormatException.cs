using System;

namespace Obverel.Services.Email.Outgoing.Business.Exceptions;

/// <summary>
/// Thrown when the TO or FROM address of a message is in an invalid format for sending.
/// </summary>
public class InvalidMailAddressFormatException : Exception
{
}
