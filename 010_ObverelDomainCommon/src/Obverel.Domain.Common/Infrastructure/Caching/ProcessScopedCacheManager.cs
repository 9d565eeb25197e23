/*
 * Wraps another ICacheManager with a per-scope cache: while the ICacheScopeManager has an open
 * scope, values are generated once per key into that scope's dictionary and kept until the scope
 * ends, with no expiration policy applied; otherwise every call goes to the inner manager. Option
 * building and key listing always go to the inner manager, so keys held only in the scope are not
 * listed, while removal clears the key in both places.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obverel.Domain.Common.Infrastructure.Caching
{
    /// <summary>
    /// While a cache scope is open, keeps generated elements in that scope only (they are dropped with it);
    /// outside a scope it hands every call to the inner cache manager.
    /// </summary>
    public class ProcessScopedCacheManager : ICacheManager
    {
        private readonly ICacheManager _inner;
        private readonly ICacheScopeManager _scopeManager;

        public ProcessScopedCacheManager(ICacheManager inner, ICacheScopeManager scopeManager)
        {
            _inner = inner ?? throw new ArgumentNullException(nameof(inner));
            _scopeManager = scopeManager ?? throw new ArgumentNullException(nameof(scopeManager));
        }

        public async Task<TResult> AddOrRetrieveExistingFromCacheAsync<TResult>(ICacheElementGeneratorOptions<Task<TResult>> cacheElementGeneratorOptions)
        {
            if (!_scopeManager.IsActive)
            {
                return await _inner.AddOrRetrieveExistingFromCacheAsync(cacheElementGeneratorOptions);
            }

            var key = cacheElementGeneratorOptions.CacheKeyGeneratorFunction();
            try
            {
                // Inside a scope the dictionary holds the Task itself, so later callers await the
                // same task; a faulted task is evicted so the key can be generated again.
                return await AddOrRetrieveExistingFromCache(cacheElementGeneratorOptions);
            }
            catch
            {
                _scopeManager.Current?.TryRemove(key, out _);
                throw;
            }
        }

        public TResult AddOrRetrieveExistingFromCache<TResult>(ICacheElementGeneratorOptions<TResult> cacheElementGeneratorOptions)
        {
            var scopeCache = _scopeManager.Current;
            if (scopeCache == null)
            {
                return _inner.AddOrRetrieveExistingFromCache(cacheElementGeneratorOptions);
            }

            var key = cacheElementGeneratorOptions.CacheKeyGeneratorFunction();
            // GetOrAdd may run its factory more than once under contention, but only one Lazy is
            // stored and returned, so the generator still runs once per key; a value of another
            // type under the key makes the cast throw.
            var element = (Lazy<TResult>)scopeCache.GetOrAdd(key, _ => new Lazy<TResult>(cacheElementGeneratorOptions.CacheElementGeneratorFunction));
            try
            {
                return element.Value;
            }
            catch
            {
                scopeCache.TryRemove(key, out _);
                throw;
            }
        }

        public CacheElementGeneratorOptions<T> GenerateCacheOptions<T>(string name, Func<T> generateFunc, Func<TimeSpan> cacheSlidingExpirationDateGeneratorFunction = null, int cacheExpirationTimeInMilliseconds = 10000) =>
            _inner.GenerateCacheOptions(name, generateFunc, cacheSlidingExpirationDateGeneratorFunction, cacheExpirationTimeInMilliseconds);

        public IEnumerable<string> GetAllAvailableKeys() => _inner.GetAllAvailableKeys();

        public void RemoveFromCacheBykey(string key)
        {
            _scopeManager.Current?.TryRemove(key, out _);
            _inner.RemoveFromCacheBykey(key);
        }
    }
}
