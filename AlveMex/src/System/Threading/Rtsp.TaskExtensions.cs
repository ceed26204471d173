using System;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace System.Threading
{
    static class TaskExtensions2
    {
        static readonly AsyncLocal<CancellationTokenHolder> TokenSource = new AsyncLocal<CancellationTokenHolder>();

        /// <summary>
        /// Completes the placeholder with a result rather than cancelling it, so WhenAny returns it
        /// and the caller raises TaskCanceledException. TrySetResult keeps a repeated callback
        /// harmless.
        /// </summary>
        static void OnCanceled(object state) =>
            ((TaskCompletionSource<object>)state).TrySetResult(null);

        /// <summary>
        /// Stops waiting when the token fires. The wrapped task keeps running, and its later result
        /// or exception is not observed here.
        /// </summary>
        public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<object>();
            using (cancellationToken.Register(OnCanceled, tcs))
            {
                var preTask = Task.WhenAny(task, tcs.Task).ConfigureAwait(continueOnCapturedContext: false);
                // AsyncLocal makes this token visible to code later in this method's async flow,
                // not to the caller after it returns.
                TokenSource.Value = CancellationTokenHolder.Get(cancellationToken);
                var completedTask = await preTask;
                if (completedTask == task)
                    return await task;
                else
                    throw new TaskCanceledException();
            }
        }

        public static async Task WithCancellation(this Task task, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<object>();
            using (cancellationToken.Register(OnCanceled, tcs))
            {
                var preTask = Task.WhenAny(task, tcs.Task).ConfigureAwait(continueOnCapturedContext: false);
                var completedTask = await preTask;
                if (completedTask == task)
                    await task;
                else
                    throw new TaskCanceledException();
            }
        }

        /// <summary>
        /// Returns default, a token that never cancels, when no token was stored on this async
        /// flow.
        /// </summary>
        public static CancellationToken GetCancellationToken()
        {
            if (TokenSource.Value != null)
            {
                return TokenSource.Value.Token;
            }
            else
            {
                return default;
            }
        }

        class CancellationTokenHolder
        {
            private CancellationTokenHolder(CancellationToken token)
            {
                this.Token = token;
            }

            public static CancellationTokenHolder Get(CancellationToken token) => new CancellationTokenHolder(token);
            public CancellationToken Token { get; }
        }
    }
}
