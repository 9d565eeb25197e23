/*
 * Defers a computation until it is first awaited or started. The factory then runs once on the
 * thread pool, and every later awaiter shares that same task, so its result or exception is kept.
 */
using System.Runtime.CompilerServices;

namespace Obverel.Domain.Common.Threading
{
    public sealed class AsyncLazy<T>
    {
        private readonly Lazy<Task<T>> _instance;

        public AsyncLazy(Func<T> factory)
        {
            _instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        public AsyncLazy(Func<Task<T>> factory)
        {
            _instance = new Lazy<Task<T>>(() => Task.Run(factory));
        }

        public TaskAwaiter<T> GetAwaiter() 
        {
            return _instance.Value.GetAwaiter();
        }
        
        public void Start()
        {
            // Reading Value creates and schedules the task without waiting for it.
            var unused = _instance.Value;
        }
    }
}
