/*
 * Reads CRLF-delimited text from a stream in a background async loop and passes each trimmed,
 * non-empty message to the callback. Start stops any earlier loop, then creates a new token source
 * that IsRunning checks. A loop that ends without a cancellation request raises Error and calls
 * Stop itself.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;

namespace AlveMex.Communication
{
    internal delegate void StreamMonitorCallback(string message);

    internal class StreamMonitor
    {
        private readonly StreamMonitorCallback _callback;
        private CancellationTokenSource _stopRequested;

        public event EventHandler<Exception> Error;

        public bool IsRunning
        {
            get
            {
                try
                {
                    if (_stopRequested == null || _stopRequested.IsCancellationRequested) return false;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        public StreamMonitor(StreamMonitorCallback callback)
        {
            _callback = callback;
        }

        protected virtual void OnError(Exception e)
        {
            Error?.Invoke(this, e);
        }
        
        public void Start(Stream stream)
        {
            // Cancels the previous loop's token before the field is replaced, so two loops never
            // deliver messages at once.
            Stop();

            _stopRequested = new CancellationTokenSource();
            ReadStream(stream, _stopRequested.Token);
        }

        /// <summary>
        /// As an async void method, its exceptions never reach Start's caller; the catch routes
        /// them to Error instead.
        /// </summary>
        async void ReadStream(Stream stream, CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    var messages = await stream.ReadMessages("\r\n", cancellationToken);
                    // Checked again after the await, so messages read just before Stop are
                    // dropped.
                    if (cancellationToken.IsCancellationRequested) break;
                    if (messages == null) throw new Exception("No data to read");
                    foreach (var message in messages.Select(x => x.Trim()))
                    {
                        if (string.IsNullOrEmpty(message)) continue;
                        _callback(message);
                    }
                }
            }
            catch (Exception e)
            {
                if (!cancellationToken.IsCancellationRequested) OnError(e);
            }
            finally
            {
                // Checks this loop's own token, so a loop replaced by a later Start cannot stop
                // its successor.
                if (!cancellationToken.IsCancellationRequested) Stop();
            }
        }

        public void Stop()
        {
            if(_stopRequested != null)
            {
                try
                {
                    _stopRequested.Cancel();
                }
                catch { }

                try
                {
                    _stopRequested.Dispose();
                }
                catch { }

                // A null field makes IsRunning report false and turns later Stop calls into
                // no-ops.
                _stopRequested = null;  
            }
        }
    }
}
