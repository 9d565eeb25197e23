/*
 * Interface over a semaphore: Create makes an instance with an initial count, WaitAsync takes a
 * cancellation token, and Release returns an int.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obverel.Domain.Common.Wrappers.Interfaces
{
    public interface ISemaphoreSlimWrapper : IDisposable
    {
        ISemaphoreSlimWrapper Create(int initialThreadCount);
        Task WaitAsync(CancellationToken token);
        int Release();
    }
}
