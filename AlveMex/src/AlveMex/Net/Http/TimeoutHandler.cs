using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Net.Http
{
    /// <summary>
    /// Ends a request that takes longer than DefaultTimeout with a TimeoutException, so a time-out
    /// can be told apart from a cancellation by the caller.
    /// </summary>
    internal class TimeoutHandler : DelegatingHandler
    {
        public TimeSpan DefaultTimeout { get; set; } = TimeSpan.FromSeconds(100);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                if (DefaultTimeout != Timeout.InfiniteTimeSpan)
                    timeoutSource.CancelAfter(DefaultTimeout);
                try
                {
                    return await base.SendAsync(request, timeoutSource.Token);
                }
                catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                {
                    throw new TimeoutException();
                }
            }
        }
    }
}
