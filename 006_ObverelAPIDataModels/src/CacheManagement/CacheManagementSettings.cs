/*
 * Describes how one cached value is obtained: a key generator, a synchronous and an asynchronous
 * fetcher, the expiry, and whether to store the result. Fetch prefers the synchronous fetcher and
 * otherwise falls back to the asynchronous one, which runs on the thread pool and is waited for
 * synchronously within the timeout. Two of the constructors delegate to the first; one of them
 * also adds a ready-made cache policy.
 */
using System;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace Obverel.API.Data.Models.CacheManagement {
    /// <summary>
    /// What <see cref="CacheManagement.RetrieveFromCache{T}"/> needs for one value: its key, how to fetch it and how long to keep it.
    /// </summary>
    public class CacheManagementSettings<T> {
        /// <summary>
        /// A timeout of -1 means waiting without limit, as Task.WaitAny treats it; cacheResult
        /// false makes RetrieveFromCache fetch without storing the value.
        /// </summary>
        public CacheManagementSettings(Func<string> cacheKeyGenerator, Func<T> cacheItemFetcher, Func<Task<T>> cacheItemAsyncFetcher, Func<DateTime> cacheExpirationGenerator,
            CacheManagement.CacheExpirationOption cacheExpirationOption = CacheManagement.CacheExpirationOption.Default, bool cacheResult = true, int timeoutInMilliseconds = -1) {
            CacheKeyGenerator = cacheKeyGenerator;
            CacheItemFetcher = cacheItemFetcher;
            CacheItemAsyncFetcher = cacheItemAsyncFetcher;
            CacheExpirationGenerator = cacheExpirationGenerator;
            CacheExpirationOption = cacheExpirationOption;
            CacheResult = cacheResult;
            TimeoutInMilliseconds = timeoutInMilliseconds;
        }

        /// <summary>
        /// Same as the first constructor, with caching on and no timeout.
        /// </summary>
        public CacheManagementSettings(Func<string> cacheKeyForItemIfCachingIsEnabled, Func<T> retrieveMethod, Func<Task<T>> retrieveAsyncMethod, Func<DateTime> dateTimeOffsetMethodForItemCacheExpiration,
            CacheManagement.CacheExpirationOption cacheExpirationOption, bool applicationRestartWhenCachedItemChanges)
            : this(cacheKeyForItemIfCachingIsEnabled, retrieveMethod, retrieveAsyncMethod, dateTimeOffsetMethodForItemCacheExpiration, cacheExpirationOption) { }

        /// <summary>
        /// Only an async fetcher is given; the cast makes the chained call pick the first
        /// constructor. The policy set here takes precedence over the expiration generator when the
        /// value is stored.
        /// </summary>
        public CacheManagementSettings(Func<string> cacheKeyGenerator, CacheItemPolicy settings, Func<Task<T>> cacheValueGeneratorAsync, Func<DateTime> cacheExpirationTimeSpanGenerator)
            : this(cacheKeyGenerator, (Func<T>)null, cacheValueGeneratorAsync, cacheExpirationTimeSpanGenerator) {
            CacheItemPolicy = settings;
        }

        public Func<string> CacheKeyGenerator { get; }

        public Func<T> CacheItemFetcher { get; }

        public Func<Task<T>> CacheItemAsyncFetcher { get; }

        public Func<DateTime> CacheExpirationGenerator { get; }

        public CacheManagement.CacheExpirationOption CacheExpirationOption { get; }

        /// <summary>
        /// Set only by the policy constructor and null otherwise.
        /// </summary>
        public CacheItemPolicy CacheItemPolicy { get; }

        public bool CacheResult { get; }

        public int TimeoutInMilliseconds { get; }

        /// <summary>
        /// Fetches the value with the synchronous fetcher when it gives one, else with the asynchronous fetcher (within the timeout, if any).
        /// </summary>
        public T Fetch() {
            T value = CacheItemFetcher != null ? CacheItemFetcher() : default(T);

            // The async fetcher also runs when the sync one returns null. For a non-nullable value
            // type the null test is always false, so a sync result of 0 is kept.
            if ((CacheItemFetcher == null || value == null) && CacheItemAsyncFetcher != null) {
                // Task.Run unwraps the inner task, so fetchTask completes when the async fetch
                // does, and the fetch does not need this thread while it blocks.
                Task<T> fetchTask = Task.Run(CacheItemAsyncFetcher);

                // WaitAny returns -1 on timeout; the fetch itself keeps running after the
                // exception.
                if (Task.WaitAny(new Task[] { fetchTask }, TimeoutInMilliseconds) < 0) {
                    throw new TimeoutException("The cache item could not be fetched within " + TimeoutInMilliseconds + " ms.");
                }

                // Rethrows the fetch's own exception rather than an AggregateException.
                value = fetchTask.GetAwaiter().GetResult();
            }

            return value;
        }

        public T RetrieveFromCache() => CacheManagement.RetrieveFromCache(this);
    }
}
