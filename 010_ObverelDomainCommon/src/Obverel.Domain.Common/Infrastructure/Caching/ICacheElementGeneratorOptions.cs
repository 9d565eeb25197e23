/*
 * Describes how one cache entry is produced: delegates that build the value and its key and
 * compute absolute or sliding expiration, plus a priority and a read-only policy from
 * System.Runtime.Caching.
 */
using System;
using System.Runtime.Caching;

namespace Obverel.Domain.Common.Infrastructure.Caching
{
    public interface ICacheElementGeneratorOptions<TResult>
    {
        CacheItemPolicy CacheItemPolicy { get; }
        CacheItemPriority CacheItemPriority { get; set; }
        Func<TResult> CacheElementGeneratorFunction { get; set; }
        Func<string> CacheKeyGeneratorFunction { get; set; }
        Func<DateTime> CacheAbsoluteExpirationDateGenerator { get; set; }
        Func<TimeSpan> CacheSlidingExpirationDateGenerator { get; set; }
    }
}
