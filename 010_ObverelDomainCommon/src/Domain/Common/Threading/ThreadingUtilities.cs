/*
 * Runs async functions synchronously with a bounded wait, and computes randomized backoff delays.
 * Both execution methods start the function on the thread pool and block the caller for at most
 * the timeout. Neither stops the work when the wait runs out.
 */
namespace Obverel.Domain.Common.Threading
{
	public class ThreadingUtilities
	{
		public static TaskResult ExecuteAwaitableTaskFunctionAsync<TaskResult>(Func<Task<TaskResult>> awaitableTaskFunction, int taskWaitTimeoutInMilliseconds = 1000)
		{
			TaskResult taskResult = default;
			var cancellationTokenSource = new CancellationTokenSource();
			CancellationToken cancellationToken = cancellationTokenSource.Token;

			Task<TaskResult> task = Task.Run(async () => await awaitableTaskFunction(), cancellationToken);
			// On timeout, taskCompleted is false and default(TaskResult) is returned while the
			// task keeps running. If the function faults, Wait throws an AggregateException.
			var taskCompleted = task.Wait(taskWaitTimeoutInMilliseconds, cancellationToken);

			if (taskCompleted)
			{
				taskResult = task.Result;
			}

			return taskResult;
		}

		public static void ExecuteAwaitableTaskFunctionAsync(Func<Task> awaitableTaskFunction, int taskWaitTimeoutInMilliseconds = 1000)
		{
			try
			{
				var cancellationTokenSource = new CancellationTokenSource();
				CancellationToken cancellationToken = cancellationTokenSource.Token;

				Task task = Task.Run(async () =>
				{
					await awaitableTaskFunction();
				}, cancellationToken);

				// A timeout returns silently, but a faulted task makes Wait throw an
				// AggregateException.
				task.Wait(taskWaitTimeoutInMilliseconds);
			}
			catch (AggregateException ex)
			{
				foreach (var exception in ex.InnerExceptions)
				{
					// We are not MEANT to be getting to these exceptions in our code...
					throw;
				}
			}
		}

		public static int CalculateRandomExponentialBackoffDelayInMilliseconds(int retryCount, int minimumDelayTimeInMilliseconds)
		{
			// Seeding from a new Guid's hash gives each call its own seed, so calls made close
			// together don't repeat one sequence.
			var random = new Random(Guid.NewGuid().GetHashCode());

			// For retryCount 2 and minimum 100, the bounds are 4 + 100 = 104 and 9 + 100 = 109.
			// Random.Next excludes the upper bound, so the delay falls between 104 and 108.
			int lowerExponentialDelayInMilliseconds = (int)Math.Pow(retryCount, 2) + minimumDelayTimeInMilliseconds;
			int upperExponentialDelayInMilliseconds = (int)Math.Pow(retryCount + 1, 2) + minimumDelayTimeInMilliseconds;

			// Calculate a randomized exponential backoff delay time and return that value as an integer
			int randomDelayInMilliseconds = random.Next(lowerExponentialDelayInMilliseconds, upperExponentialDelayInMilliseconds);
			return randomDelayInMilliseconds;
		}
	}
}
