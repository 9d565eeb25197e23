using System;
using System.Runtime.Caching;

namespace Obverel.Domain.Common.Infrastructure.Caching
{
    /// <summary>
    /// Describes how a cache element is keyed, generated and expired.
    /// </summary>
    public class CacheElementGeneratorOptions<TResult> : ICacheElementGeneratorOptions<TResult>
    {
        /// <summary>
        /// The policy for the element: sliding expiration when a sliding generator is given, otherwise absolute expiration.
        /// </summary>
        public CacheItemPolicy CacheItemPolicy
        {
            // A new policy is built on every read, so the expiration generators run each time and
            // an absolute time is taken from the moment of the read.
            get
            {
                var policy = new CacheItemPolicy { Priority = CacheItemPriority };

                // Sliding expiration wins over absolute. With neither generator set, the policy
                // keeps its default of no expiration.
                if (CacheSlidingExpirationDateGenerator != null)
                {
                    policy.SlidingExpiration = CacheSlidingExpirationDateGenerator();
                }
                else if (CacheAbsoluteExpirationDateGenerator != null)
                {
                    policy.AbsoluteExpiration = CacheAbsoluteExpirationDateGenerator();
                }

                return policy;
            }
        }

        public CacheItemPriority CacheItemPriority { get; set; } = CacheItemPriority.Default;
        public Func<TResult> CacheElementGeneratorFunction { get; set; }
        public Func<string> CacheKeyGeneratorFunction { get; set; }
        public Func<DateTime> CacheAbsoluteExpirationDateGenerator { get; set; }
        public Func<TimeSpan> CacheSlidingExpirationDateGenerator { get; set; }
    }
}
