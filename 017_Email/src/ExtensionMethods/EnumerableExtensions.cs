using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Common.ExtensionMethods;

public static class EnumerableExtensions
{
    /// <summary>
    /// Projects each element through an asynchronous selector, one after the other, keeping their order.
    /// </summary>
    public static async Task<IEnumerable<TResult>> SelectAsync<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, Task<TResult>> selector)
    {
        var results = new List<TResult>();
        foreach (var item in source)
        {
            // The next selector starts only after the previous one completes. A failure stops the
            // loop, and later items are never projected.
            results.Add(await selector(item));
        }

        return results;
    }

    /// <summary>
    /// Runs an asynchronous body for each element, at most <paramref name="maxDegreeOfParallelism"/> at a time, and returns the results in order.
    /// </summary>
    public static async Task<IEnumerable<TResult>> ForEachAsync<TSource, TResult>(this IEnumerable<TSource> source, int maxDegreeOfParallelism, Func<TSource, Task<TResult>> body)
    {
        // Zero or negative limits become 1, because a semaphore with no slots would never let a
        // body start.
        using var throttler = new SemaphoreSlim(Math.Max(1, maxDegreeOfParallelism));

        // Task.WhenAll returns results in source order whatever the finishing order. If a body
        // fails, the others still run and the first failure is rethrown.
        return await Task.WhenAll(source.Select(async item =>
        {
            await throttler.WaitAsync();
            try
            {
                return await body(item);
            }
            finally
            {
                // Released in finally, so a failing body still frees its slot for the next item.
                throttler.Release();
            }
        }));
    }

    /// <summary>
    /// Returns the first element for which the asynchronous predicate holds, testing one after the other, or the default value when none does.
    /// </summary>
    public static async Task<TSource> FirstOrDefaultAsync<TSource>(this IEnumerable<TSource> source, Func<TSource, Task<bool>> predicate)
    {
        foreach (var item in source)
        {
            // Testing stops at the first match; predicates for later items never run.
            if (await predicate(item))
            {
                return item;
            }
        }

        return default;
    }
}
