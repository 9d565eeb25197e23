/*
 * Cache contract that returns a value stored under a key or tags, using the generator when absent,
 * and evicts by key or tag.
 */
using System;
using System.Threading.Tasks;

namespace Obverel.Domain.DataAccess
{
    public interface ICacheInteractor
    {
        T GetOrSet<T>(string key, Func<T> generator);
        Task<T> GetOrSet<T>(string key, Func<Task<T>> generator);
        void Remove(string key);
        Task<T> GetOrSetByTag<T>(Func<Task<T>> generator, params string[] tags);
        void RemoveByTag(params string[] tags);
    }
}
