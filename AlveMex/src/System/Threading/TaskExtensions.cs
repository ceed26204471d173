using System.Threading.Tasks;
using AlveMex.Communication;
using System.Linq;

namespace System.Threading
{
    static class TaskExtensions
    {
		/// <summary>
		/// Turns a cancellation caused by this timeout source into a TimeoutException. Any other
		/// cancellation is rethrown unchanged.
		/// </summary>
		public static bool WaitAndDiscardAggregateExceptions(this Task task, TimeoutTokenSource timeoutTokenSource)
		{
			try
			{
				return task.WaitAndDiscardAggregateExceptions();
			}
			catch (TaskCanceledException)
			{
				if (timeoutTokenSource.TimedOut)
				{
					throw new TimeoutException();
				}

				throw;
			}
		}

		/// <summary>
		/// Waits with no time limit, then rethrows the first real inner exception instead of the
		/// AggregateException, so callers can catch specific exception types.
		/// </summary>
		public static bool WaitAndDiscardAggregateExceptions(this Task task)
        {
			try
			{
				return task.Wait(Timeout.Infinite);
			}
			catch (AggregateException ex)
			{
				// Flatten collapses nested aggregates, so the inner exception found below is an
				// actual failure and not another wrapper.
				var aggregateException = ex.Flatten();

				if (aggregateException.InnerException != null)
				{
					throw aggregateException.InnerException;
				}

				var exception = aggregateException.InnerExceptions.FirstOrDefault();
				if (exception != null)
				{
					throw exception;
				}

				throw ex;
			}
        }

		public static void Forget(this Task task)
		{
		}

		/// <summary>
		/// Races the task against a delay of timeout milliseconds. The linked token lets caller
		/// cancellation end the delay too. The losing task is not cancelled and keeps running.
		/// </summary>
		public static async Task TimeoutAfter(this Task task, int timeout, CancellationToken cancellationToken)
		{
			var timeoutCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

			var delayTask = Task.Delay(timeout, timeoutCancellationTokenSource.Token);
			var tasks = new Task[] { task, delayTask };

			var completedTask = await Task.WhenAny(tasks);
			if (completedTask == task)
			{
				// Stops the delay timer once the task has won.
				timeoutCancellationTokenSource.Cancel();
				// Awaiting rethrows the task's own fault or cancellation.
				await task;
				return;
			}
			else
			{
				// Caller cancellation makes the linked delay finish first, so this check separates
				// it from a real timeout.
				if (cancellationToken.IsCancellationRequested)
				{
					throw new TaskCanceledException();
				}
				throw new TimeoutException("The operation has timed out.");
			}
		}

		public static async Task<TResult> TimeoutAfter<TResult>(this Task<TResult> task, int timeout, CancellationToken cancellationToken)
		{
			var timeoutCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

			var delayTask = Task.Delay(timeout, timeoutCancellationTokenSource.Token);
			var tasks = new Task[] { task, delayTask };

			var completedTask = await Task.WhenAny(tasks);
			if (completedTask == task)
			{
				timeoutCancellationTokenSource.Cancel();
				return await task;
			}
			else
			{
				if (cancellationToken.IsCancellationRequested)
				{
					throw new TaskCanceledException();
				}
				throw new TimeoutException("The operation has timed out.");
			}
		}

		/// <summary>
		/// Same race without a caller token. Passing -1 makes the delay never finish.
		/// </summary>
		public static async Task<TResult> TimeoutAfter<TResult>(this Task<TResult> task, int timeout)
		{
			var timeoutCancellationTokenSource = new CancellationTokenSource();

            var delayTask = Task.Delay(timeout, timeoutCancellationTokenSource.Token);
			var tasks = new Task[] { task, delayTask };

			var completedTask = await Task.WhenAny(tasks);
			if (completedTask == task)
			{
				timeoutCancellationTokenSource.Cancel();
				return await task;
			}
			else
			{
				throw new TimeoutException("The operation has timed out.");
			}
		}

		public static async Task TimeoutAfter(this Task task, int timeout)
		{
			var timeoutCancellationTokenSource = new CancellationTokenSource();

			var delayTask = Task.Delay(timeout, timeoutCancellationTokenSource.Token);
			var tasks = new Task[] { task, delayTask };

			var completedTask = await Task.WhenAny(tasks);
			if (completedTask == task)
			{
				timeoutCancellationTokenSource.Cancel();
				await task;
			}
			else
			{
				throw new TimeoutException("The operation has timed out.");
			}
		}
	}
}
