/*
 * Adds dictionary helpers: a lookup that returns the type's default for a missing key, and a cache
 * of AsyncLazy values built per key.
 */
using Obverel.Domain.Common.Threading;
using System.Collections.Concurrent;

namespace Obverel.Domain.Common.ExtensionMethods;

public static class DictionaryExtensionMethods
{
    public static TValue? ValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
    {
        return dictionary.TryGetValue(key, out var result) ? result : default(TValue);
    }

    public static async Task<TValue>
        GetOrAddAsync<TKey, TValue>(this ConcurrentDictionary<TKey, AsyncLazy<TValue>> dictionary, TKey key, Func<TKey, Task<TValue>> valueGenerator)
    {
        // GetOrAdd may run its factory more than once under contention but stores one wrapper,
        // which every caller for that key then awaits.
        return await dictionary.GetOrAdd(key, k => new AsyncLazy<TValue>(() => valueGenerator.Invoke(k)));
    }
}
