/*
 * Caches values in the process-wide MemoryCache under keys chosen by the caller. The two lazy
 * variants store a Lazy wrapper through AddOrGetExisting, so concurrent callers for one key share
 * a single computation; when that computation throws, the entry is evicted and the next call
 * retries. The settings-driven variant checks the cache and, on a miss, fetches through the
 * settings. It stores the result in a private holder, so a cached null or default still counts as
 * a hit. Expiry comes from the settings' policy, or else from an absolute time given by their
 * expiration generator, which defaults to five minutes.
 */
using System;
using System.Runtime.Caching;
using System.Threading.Tasks;

namespace Obverel.API.Data.Models.CacheManagement {
    /// <summary>
    /// Process-wide cache (<see cref="MemoryCache.Default"/>) for values that are costly to compute or fetch.
    /// </summary>
    public static class CacheManagement {
        public enum CacheExpirationOption {
            Default,
            DynamicExpiringCacheUsingCacheExpirationDelegateMethod
        }

        private static readonly object _locker = new object();

        /// <summary>
        /// Uses local time; it converts implicitly to the DateTimeOffset that the policy needs.
        /// </summary>
        public static DateTime OneMinuteCacheExiprationGenerator() => DateTime.Now.AddMinutes(1);

        public static DateTime FiveMinuteCacheExiprationGenerator() => DateTime.Now.AddMinutes(5);

        public static DateTime TenMinuteCacheExiprationGenerator() => DateTime.Now.AddMinutes(10);

        public static CacheItemPolicy GenerateCacheItemPolicyForAbsoluteExpiration(DateTimeOffset absoluteExpiration, CacheItemPriority priority) {
            return new CacheItemPolicy { AbsoluteExpiration = absoluteExpiration, Priority = priority };
        }

        /// <summary>
        /// Returns the cached value for the key, creating it once (thread-safe, lazily) with the generator when absent.
        /// </summary>
        public static T RetrieveFromCacheUsingLazyInitializer<T>(string cacheKey, Func<T> valueGenerator, CacheItemPolicy cacheItemPolicy) {
            var newValue = new Lazy<T>(valueGenerator);
            // Returns null when the key was new and this Lazy was stored. If the key holds a value
            // of another type, the as-cast also gives null, and this call's own Lazy is computed
            // without being cached.
            var cachedValue = MemoryCache.Default.AddOrGetExisting(cacheKey, newValue, cacheItemPolicy) as Lazy<T>;

            try {
                return (cachedValue ?? newValue).Value;
            } catch {
                // Lazy keeps a thrown exception and rethrows it on every later read, so removal
                // keeps a failed computation from answering all future callers.
                MemoryCache.Default.Remove(cacheKey);
                throw;
            }
        }

        public static async Task<T> RetrieveFromCacheUsingLazyInitializerAsync<T>(string cacheKey, Func<Task<T>> valueGeneratorAsync, CacheItemPolicy cacheItemPolicy) {
            var newValue = new Lazy<Task<T>>(valueGeneratorAsync);
            var cachedValue = MemoryCache.Default.AddOrGetExisting(cacheKey, newValue, cacheItemPolicy) as Lazy<Task<T>>;

            try {
                // Callers share one task through the Lazy, so concurrent callers await a single
                // fetch; a faulted task is evicted the same way.
                return await (cachedValue ?? newValue).Value;
            } catch {
                MemoryCache.Default.Remove(cacheKey);
                throw;
            }
        }

        /// <summary>
        /// Returns the cached value described by the settings, fetching it (and caching it unless told not to) when absent.
        /// </summary>
        public static T RetrieveFromCache<T>(CacheManagementSettings<T> settings) {
            string cacheKey = settings.CacheKeyGenerator();

            // A null key disables caching for this call: the fetch always runs and nothing is
            // stored.
            if (cacheKey != null && MemoryCache.Default.Get(cacheKey) is CachedValue<T> cached) {
                return cached.Value;
            }

            T value = settings.Fetch();

            if (cacheKey != null && settings.CacheResult) {
                lock (_locker) {
                    // With no policy and no generator, the entry expires five minutes from now at
                    // Default priority.
                    MemoryCache.Default.Set(cacheKey, new CachedValue<T>(value), settings.CacheItemPolicy ?? GenerateCacheItemPolicyForAbsoluteExpiration(
                        (settings.CacheExpirationGenerator ?? FiveMinuteCacheExiprationGenerator)(), CacheItemPriority.Default));
                }
            }

            return value;
        }

        private sealed class CachedValue<T> {
            public CachedValue(T value) {
                Value = value;
            }

            public T Value { get; }
        }
    }
}
