using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Services.Email.Incoming.Common
{
    /// <summary>
    ///     Represents a collection of items which can be accessed and modified
    ///     in parallel.
    /// </summary>
    /// <typeparam name="T">The type of item.</typeparam>
    public class ConcurrentList<T>
    {
        private readonly List<T> _list = new List<T>();
        private readonly object _cacheLock = new object();
        private readonly SemaphoreSlim _populateLock = new SemaphoreSlim(1, 1);

        /// <summary>
        ///     The number of times this instance has been populated with the
        ///     `GetOrPopulate()` method. The first invocation of this method
        ///     should populate the cache whereas subsequent invocations should
        ///     return the cached instance.
        /// </summary>
        private int _populated;

        /// <summary>
        ///     Adds an item to the cache.
        /// </summary>
        /// <param name="item">The item to add to the cache.</param>
        public void Add(T item)
        {
            lock (_cacheLock)
            {
                _list.Add(item);
            }
        }
        
        /// <summary>
        ///     Adds a collection of items to the cache.
        /// </summary>
        /// <param name="items">The items to add to the cache.</param>
        public void AddRange(IEnumerable<T> items)
        {
            lock (_cacheLock)
            {
                _list.AddRange(items);
            }
        }

        /// <summary>
        ///     Retrieves the contents of the cache. If the cache is empty, it will
        ///     call the `generator` method to repopulate it.
        ///     <remarks>
        ///         This method is threadsafe and designed to allow a "read through"
        ///         cache to be performed.
        ///     </remarks>
        /// </summary>
        /// <param name="generator">
        ///     If the cache is empty, this function will be 
        ///     called to populate it.
        /// </param>
        public async Task<IEnumerable<T>> GetOrPopulate(
            Func<Task<IEnumerable<T>>> generator)
        {
            // Although adding an item to the cache requires a lock, it is not used for checking whether this item 
            // should be added or not. Instead, an invariant value is used (i.e. `populated`), checked and set under
            // a semaphore that is awaited, so that a caller arriving while the generator runs waits for the items
            // instead of reading an empty cache. `populated` is set only once the generator has succeeded, so a
            // generator that throws leaves the cache to be populated by the next caller.

            await _populateLock.WaitAsync();
            try
            {
                if (_populated == 0)
                {
                    var list = await generator();

                    lock (_cacheLock)
                    {
                        _list.AddRange(list);
                    }
                    _populated = 1;
                }
            }
            finally
            {
                _populateLock.Release();
            }

            lock (_cacheLock)
            {
                return _list.Select(q => q).ToList();
            }
        }
    }
}
