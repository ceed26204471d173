/*
 * Blocks on tasks and limits how long they are awaited. The blocking helpers wait without limit
 * and rethrow the first inner exception instead of an AggregateException. The WithTimeout variants
 * race the task against a Task.Delay and throw TimeoutException when the delay finishes first. In
 * every variant the wrapped task itself is not cancelled and may keep running.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Threading;

/// <summary>
/// Task エクステンションズ
/// </summary>
static class TaskExtensions
{
    public static bool WaitOrTimeout (this Task task, AlveMex.Communication.TimeoutTokenSource scope)
    {
        try
        {
            return WaitAndUnwrap (task);
        }
        catch (TaskCanceledException)
        {
            // Only a cancellation caused by the scope's timeout becomes a TimeoutException. Any
            // other cancellation is rethrown unchanged.
            if (scope.TimedOut)
                throw new TimeoutException();
            throw;
        }
    }

    public static bool WaitAndUnwrap(this Task task)
    {
        try
        {
            // Task.Wait wraps thrown exceptions in a AggregateException.
            return task.Wait(System.Threading.Timeout.Infinite);
        }
        catch (AggregateException e)
        {
            // Flatten unfolds nested AggregateExceptions, so a task failing with IOException
            // rethrows that IOException.
            var flattened = e.Flatten();
            if (flattened.InnerException != null)
                throw flattened.InnerException;

            var exception = flattened.InnerExceptions.FirstOrDefault();
            if (exception != null)
                throw exception;

            throw;
        }
    }

    public static void Observe(this Task task)
    {
    }

    /// <summary>
    /// Timeout wrapper
    /// </summary>
    public async static Task WithTimeout(this Task task, int millisecondsDueTime, CancellationToken cancellationToken)
    {
        // Because the token is linked, cancelling the caller's token ends the delay early, and
        // WhenAny then reports the delay as the winner.
        var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var delay = Task.Delay(millisecondsDueTime, cts.Token);

        var result = await Task.WhenAny(task, delay);
        if (result == task)
        {
            // Cancel timer task so it doesn't keep the process running.
            cts.Cancel();

            // Awaiting the already finished task passes on its own exception, not an
            // AggregateException.
            await task;
        }
        else
        {
            // A winning delay either ran out, such as 1000 ms against a task needing 3000 ms, or
            // was cancelled through the caller's token. This check tells the two apart.
            if (cancellationToken.IsCancellationRequested)
                throw new TaskCanceledException ();
            throw new TimeoutException("The operation has timed out.");
        }
    }

    public async static Task<T> WithTimeout<T>(this Task<T> task, int millisecondsDueTime, CancellationToken cancellationToken)
    {
        var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var delay = Task.Delay(millisecondsDueTime, cts.Token);

        var result = await Task.WhenAny(task, delay);
        if (result == task)
        {
            // Cancel timer task so it doesn't keep the process running.
            cts.Cancel();

            return await task;
        }
        else
        {
            if (cancellationToken.IsCancellationRequested)
                throw new TaskCanceledException ();
            throw new TimeoutException("The operation has timed out.");
        }
    }

    public async static Task<T> WithTimeout2<T>(this Task<T> task, int millisecondsDueTime)
    {
        // This is the same race with no caller token, so the delay can only win by running out.
        var cts = new CancellationTokenSource();
        var delay = Task.Delay(millisecondsDueTime, cts.Token);

        var result = await Task.WhenAny(task, delay);
        if (result == task)
        {
            // Cancel timer task so it doesn't keep the process running.
            cts.Cancel();

            return await task;
        }
        else
        {
            throw new TimeoutException("The operation has timed out.");
        }
    }

    public async static Task WithTimeout(this Task task, int millisecondsDueTime)
    {
        var cts = new CancellationTokenSource();
        var delay = Task.Delay(millisecondsDueTime, cts.Token);

        var result = await Task.WhenAny(task, delay);
        if (result == task)
        {
            // Cancel timer task so it doesn't keep the process running.
            cts.Cancel();

            await task;
        }
        else
        {
            throw new TimeoutException("The operation has timed out.");
        }
    }
}
