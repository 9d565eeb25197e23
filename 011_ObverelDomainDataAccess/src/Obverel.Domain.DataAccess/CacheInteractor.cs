using System.Collections.Concurrent;
using System.Runtime.Caching;

namespace Obverel.Domain.DataAccess;

/// <summary>
/// Wraps a MemoryCache; every entry written here expires five seconds after it is stored.
/// </summary>
public class CacheInteractor : ICacheInteractor, IDisposable
{
    private readonly bool _useDefaultCache = true;
    private readonly MemoryCache _cache = MemoryCache.Default;
    private readonly ConcurrentBag<TagGroup> _tagMap = new();

    public CacheInteractor()
    {
    }

    /// <summary>
    /// Takes ownership of the given cache, so Dispose disposes it. The parameterless constructor
    /// shares MemoryCache.Default, which Dispose leaves alone.
    /// </summary>
    public CacheInteractor(MemoryCache cache)
    {
        _cache = cache;
        _useDefaultCache = false;
    }

    public T GetOrSet<T>(string key, Func<T> generator)
    {
        // A missing key or a cached value of another type falls through to the generator. Its
        // result then replaces whatever was stored under the key.
        if (_cache[key] is T cachedResult) return cachedResult;

        var result = generator.Invoke();
        UpdateCache(key, result);
        return result;
    }

    public async Task<T> GetOrSet<T>(string key, Func<Task<T>> generator)
    {
        if (_cache[key] is T cachedResult) return cachedResult;

        var result = await generator.Invoke();
        UpdateCache(key, result);
        return result;
    }

    /// <summary>
    /// Null results are never stored, so a generator that returns null runs again on every call.
    /// </summary>
    private void UpdateCache<T>(string key, T result)
    {
        // Casting away the null exception as, at this point, we've confirmed
        //      that the value is not null (yet the compiler still warns).
        if (result is { }) _cache.Set(key, result!, new CacheItemPolicy { AbsoluteExpiration = DateTimeOffset.Now.AddSeconds(5) });
    }

    public void Remove(string key)
    {
        _cache.Remove(key);
    }

    public async Task<T> GetOrSetByTag<T>(Func<Task<T>> generator, params string[] tags)
    {
        // Tags match only when the same strings appear in the same order, so ["a","b"] and
        // ["b","a"] form separate groups.
        var existingGroup = _tagMap.FirstOrDefault(t => t.Tags.SequenceEqual(tags));
        var key = existingGroup?.Key;

        if (!string.IsNullOrEmpty(key) && _cache[key] is T cachedResult)
        {
            return cachedResult;
        }

        // Reuse the old entry in the Tag Map so it's not leaking
        key = Guid.NewGuid().ToString();

        // Update the TagCollection
        if (existingGroup is { })
        {
            existingGroup.Key = key;
        }
        else
        {
            var tagGroup = new TagGroup
            {
                Tags = tags,
                Key = key,
            };
            _tagMap.Add(tagGroup);
        }

        // Set the Cache
        var result = await generator.Invoke();
        UpdateCache(key, result);
        
        return result;
    }

    /// <summary>
    /// Removes every group that shares at least one tag with the arguments. For example, removing
    /// "a" clears both ["a","b"] and ["a"]. The groups stay in the map, and the next GetOrSetByTag
    /// call for one of them gets a fresh key.
    /// </summary>
    public void RemoveByTag(params string[] tags)
    {
        // Loop over all tag groups that match and remove from the cache
        foreach (var x in _tagMap.Where(t => t.Tags.Intersect(tags).Any()).Select(t => t.Key))
        {
            _cache.Remove(x);
        }
    }

    private class TagGroup
    {
        public string[] Tags { get; set; }
        public string Key { get; set; }
    }

    public void Dispose()
    {
        // If we're creating a new instance of the cache, DISPOSE IT!
        // Do not dispose of the Default instance
        if (!_useDefaultCache) 
            _cache?.Dispose();
    }
}
