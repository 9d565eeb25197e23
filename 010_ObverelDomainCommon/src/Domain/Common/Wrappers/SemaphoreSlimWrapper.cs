/*
 * Wraps a SemaphoreSlim that has no maximum count, so callers can wait asynchronously with
 * cancellation, release slots and dispose it.
 */
using Obverel.Domain.Common.Wrappers.Interfaces;

namespace Obverel.Domain.Common.Wrappers
{
	public class SemaphoreSlimWrapper : ISemaphoreSlimWrapper, IDisposable
	{
		private readonly SemaphoreSlim _semaphoreSlim;

		public SemaphoreSlimWrapper(int initialThreadCount)
		{
			_semaphoreSlim = new SemaphoreSlim(initialThreadCount);
		}

		/// <summary>
		/// Returns a new, independent wrapper and leaves this instance's semaphore untouched.
		/// </summary>
		public ISemaphoreSlimWrapper Create(int initialThreadCount = 1)
		{
			var semaphoreSlimWrapper = new SemaphoreSlimWrapper(initialThreadCount);

			return semaphoreSlimWrapper;
		}

		public async Task WaitAsync(CancellationToken token)
		{
			if (_semaphoreSlim == null)
			{
				throw new Exception("SemaphoreSlim object has not been created.  Call `Create` prior to calling `WaitAsync`.");
			}

			await _semaphoreSlim.WaitAsync(token);
		}

		public int Release()
		{
			if (_semaphoreSlim == null)
			{
				throw new Exception("SemaphoreSlim object has not been created.  Call `Create` prior to calling `Release`.");
			}

			// SemaphoreSlim returns the count from before the release. With no maximum set, extra
			// releases can raise the count above its starting value.
			int priorSemaphoreThreadCount = _semaphoreSlim.Release();
			return priorSemaphoreThreadCount;
		}

		public void Dispose()
		{
			_semaphoreSlim?.Dispose();
		}
	}
}
