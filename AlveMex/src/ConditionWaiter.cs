/*
 * Polls a condition every 200 milliseconds until it holds, and throws TimeoutException once the
 * wall-clock time since the first check reaches the timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

internal static class ConditionWaiter
{
    public static async Task WaitUntilAsync(Func<bool> condition, string description, int timeoutSeconds)
    {
        await WaitUntilAsync(condition, description, timeoutSeconds, CancellationToken.None);
    }

    public static async Task WaitUntilAsync(Func<bool> condition, string description, int timeoutSeconds, CancellationToken token)
    {
        // Elapsed time comes from DateTime.Now, so a change to the system clock during the wait
        // moves the deadline.
        DateTime dateTime = DateTime.Now;
        // The condition is checked before any delay, so one that is already true returns at once.
        // With timeoutSeconds 0, a false condition throws on the first pass.
        while (!condition())
        {
            if (DateTime.Now.Subtract(dateTime).TotalSeconds >= timeoutSeconds)
            {
                throw new TimeoutException($"{description} timeout");
            }

            // Cancelling the token ends the wait by letting Task.Delay throw, not by returning
            // quietly.
            await Task.Delay(200, token);
        }
    }
}
