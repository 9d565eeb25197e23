/*
 * Contract for a cache that returns the entry under a generated key or builds and stores it from
 * the given options; the async overload takes a generator returning a Task.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace Obverel.Domain.Common.Infrastructure.Caching
{
    public interface ICacheManager
    {
        Task<TResult> AddOrRetrieveExistingFromCacheAsync<TResult>(ICacheElementGeneratorOptions<Task<TResult>> cacheElementGeneratorOptions);
        TResult AddOrRetrieveExistingFromCache<TResult>(ICacheElementGeneratorOptions<TResult> cacheElementGeneratorOptions);
        /// <summary>
        /// Unless given, the expiration time defaults to 10000 milliseconds, which is 10 seconds.
        /// </summary>
        CacheElementGeneratorOptions<T> GenerateCacheOptions<T>(string name, Func<T> generateFunc, Func<TimeSpan> cacheSlidingExpirationDateGeneratorFunction = null, int cacheExpirationTimeInMilliseconds = 10000);
        IEnumerable<string> GetAllAvailableKeys();
        void RemoveFromCacheBykey(string key);
    }
}
