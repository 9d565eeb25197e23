/*
 * Describes one recorded error: message, source, time, stack trace and extra key-value data, plus
 * text for a time zone.
 */
using System;
using System.Collections.Generic;

namespace Obverel.Domain.Models.User.Errors.Interfaces;

public interface IErrorContainer
{
    public string Message { get; }
    public string Source { get; }
    public DateTime ErrorTimestamp { get; }
    public string StackTrace { get; }
    public IEnumerable<KeyValuePair<object, object>> ErrorAdditionalData { get; }

    string ToString(string configuredTimeZone);
}
