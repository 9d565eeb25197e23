/*
 * Caches values in an ObjectCache, by default the process-wide MemoryCache.Default, so that each
 * key's generator runs once and later callers share the result until the entry expires or is
 * removed. Each value is stored wrapped in a Lazy, so the cache slot is claimed before the
 * generator runs and concurrent callers for one key share one generation. The async method reuses
 * the synchronous path, caching the Task itself, and evicts the key when that task fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace Obverel.Domain.Common.Infrastructure.Caching
{
    /// <summary>
    /// Caches generated elements in the process-wide memory cache; each element is generated once per key until it expires.
    /// </summary>
    public class CacheManager : ICacheManager
    {
        private readonly ObjectCache _cache;

        public CacheManager() : this(MemoryCache.Default)
        {
        }

        public CacheManager(ObjectCache cache)
        {
            _cache = cache ?? throw new ArgumentNullException(nameof(cache));
        }

        public async Task<TResult> AddOrRetrieveExistingFromCacheAsync<TResult>(ICacheElementGeneratorOptions<Task<TResult>> cacheElementGeneratorOptions)
        {
            var key = cacheElementGeneratorOptions.CacheKeyGeneratorFunction();

            try
            {
                return await AddOrRetrieveExistingFromCache(cacheElementGeneratorOptions);
            }
            catch
            {
                // A failed generation is not kept: the next call generates again.
                _cache.Remove(key);
                throw;
            }
        }

        public TResult AddOrRetrieveExistingFromCache<TResult>(ICacheElementGeneratorOptions<TResult> cacheElementGeneratorOptions)
        {
            ArgumentNullException.ThrowIfNull(cacheElementGeneratorOptions);

            // The null-conditional call turns a missing key generator into a null key, so it is
            // rejected by the same ArgumentException as a null or empty key.
            var key = cacheElementGeneratorOptions.CacheKeyGeneratorFunction?.Invoke();
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The cache key generator produced an empty key.", nameof(cacheElementGeneratorOptions));
            }

            var newElement = new Lazy<TResult>(cacheElementGeneratorOptions.CacheElementGeneratorFunction);
            // AddOrGetExisting returns null when it stored newElement, otherwise the entry already
            // under the key; an entry of another type also yields null through as, so newElement
            // is evaluated but is not the one cached.
            var existingElement = _cache.AddOrGetExisting(key, newElement, cacheElementGeneratorOptions.CacheItemPolicy) as Lazy<TResult>;

            try
            {
                return (existingElement ?? newElement).Value;
            }
            catch
            {
                // A Lazy built from a factory keeps rethrowing its first exception, so the entry
                // is dropped to let the next call generate again.
                _cache.Remove(key);
                throw;
            }
        }

        public CacheElementGeneratorOptions<T> GenerateCacheOptions<T>(string name, Func<T> generateFunc, Func<TimeSpan> cacheSlidingExpirationDateGeneratorFunction = null, int cacheExpirationTimeInMilliseconds = 10000)
        {
            // With the default 10000 ms the entry expires 10 seconds after its policy is read; a
            // sliding generator, when given, takes precedence over this absolute time.
            return new CacheElementGeneratorOptions<T>
            {
                CacheKeyGeneratorFunction = () => name,
                CacheElementGeneratorFunction = generateFunc,
                CacheSlidingExpirationDateGenerator = cacheSlidingExpirationDateGeneratorFunction,
                CacheAbsoluteExpirationDateGenerator = () => DateTimeOffset.Now.AddMilliseconds(cacheExpirationTimeInMilliseconds).DateTime,
                CacheItemPriority = CacheItemPriority.Default
            };
        }

        public IEnumerable<string> GetAllAvailableKeys()
        {
            return _cache.Select(element => element.Key).ToList();
        }

        public void RemoveFromCacheBykey(string key)
        {
            _cache.Remove(key);
        }
    }
}
