/*
 * Contract for named cache scopes: BeginScope returns a disposable, and Current exposes a
 * concurrent string-keyed dictionary.
 */
using System;
using System.Collections.Concurrent;

namespace Obverel.Domain.Common.Infrastructure.Caching
{
    public interface ICacheScopeManager
    {
        ConcurrentDictionary<string, object> Current { get; }
        bool IsActive { get; }
        IDisposable BeginScope(string name = null);
    }
}
