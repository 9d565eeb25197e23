using System;

namespace Obverel.Domain.Business.Authorization;

/// <summary>
/// Provides the current UTC date/time for JWT token generation and validation.
/// </summary>
public class DateProvider : JWT.IDateTimeProvider
{
  public DateTimeOffset GetNow()
  {
    return new DateTimeOffset(DateTime.UtcNow, TimeSpan.Zero);
  }
}
