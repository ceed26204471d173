// Stand-in for the phone's main (UI) thread: one thread running posted work in order, with its SynchronizationContext.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace AlveMex.HeadlessHost
{
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;
        readonly Stopwatch _sinceLastWork = Stopwatch.StartNew();
        int _running;

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "Main loop" };
            _thread.Start();
        }

        public bool IsOnLoop => Thread.CurrentThread == _thread;

        /// <summary>
        /// Runs on the loop each time it has done all the work posted so far.
        /// </summary>
        public Action Idle { get; set; }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        public void Post(Action action)
        {
            _queue.Add(action);
        }

        /// <summary>
        /// Runs the action on the loop and waits for it; an exception is thrown again here.
        /// </summary>
        public void Invoke(Action action)
        {
            if (IsOnLoop)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { action(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Waits until the loop has had nothing to do for the quiet time, or until the limit or the
        /// stop condition is reached.
        /// </summary>
        public void WaitIdle(TimeSpan quiet, TimeSpan limit, Func<bool> stop)
        {
            var waited = Stopwatch.StartNew();
            while (waited.Elapsed < limit && !stop())
            {
                lock (_sinceLastWork)
                {
                    if (_queue.Count == 0 && _running == 0 && _sinceLastWork.Elapsed >= quiet)
                        return;
                }
                Thread.Sleep(10);
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                lock (_sinceLastWork)
                    _running = 1;
                try
                {
                    action();
                    if (_queue.Count == 0)
                        Idle?.Invoke();
                }
                catch (Exception ex)
                {
                    // On a phone this would end the app; here it is reported and the loop goes on.
                    Console.Error.WriteLine("Unhandled exception: " + ex);
                }
                finally
                {
                    lock (_sinceLastWork)
                    {
                        _running = 0;
                        _sinceLastWork.Restart();
                    }
                }
            }
        }
    }
}
