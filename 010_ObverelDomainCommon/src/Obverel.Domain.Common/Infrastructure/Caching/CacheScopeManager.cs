using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Obverel.Domain.Common.Infrastructure.Caching
{
    /// <summary>
    /// Keeps a cache that lives as long as a scope opened on the current asynchronous flow; nested scopes share the outer one.
    /// </summary>
    public class CacheScopeManager : ICacheScopeManager
    {
        private readonly AsyncLocal<ConcurrentDictionary<string, object>> _current = new();

        public ConcurrentDictionary<string, object> Current => _current.Value;

        public bool IsActive => _current.Value != null;

        public IDisposable BeginScope(string name = null)
        {
            if (IsActive)
            {
                // An inner scope gets an owner-less scope, so disposing it leaves the outer cache
                // in place and only the outermost dispose clears it.
                return new Scope(null);
            }

            // Because it is set in this synchronous method, the value flows to the caller and to
            // its later async continuations.
            _current.Value = new ConcurrentDictionary<string, object>();
            return new Scope(this);
        }

        private sealed class Scope : IDisposable
        {
            private CacheScopeManager _owner;

            public Scope(CacheScopeManager owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                if (_owner != null)
                {
                    _owner._current.Value = null;
                    _owner = null;
                }
            }
        }
    }
}
