/*
 * Publishes the time left until the DateTime held in another hub variable, formatted as "HH:MM".
 * The constructor subscribes to changes of that input, and each change cancels the current wait so
 * the loop recalculates at once. StartRefresh runs the loop in the background until the caller's
 * token is cancelled. StopWatching cancels and drops the wake-up source and unsubscribes.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

sealed class RemainingTimeTracker : RemoteCommandBase
{
    readonly string inputVariableName;

    CancellationTokenSource cancelToken;
    /// <summary>
    /// The token of the current cancelToken, which the loop waits on. It starts as None, which
    /// never fires, so a wait only ends early once CreateTimer has run.
    /// </summary>
    CancellationToken cancelWatcher = CancellationToken.None;

    public RemainingTimeTracker(RemainingTimeVariable model) : base(model)
    {
        this.inputVariableName = model.InputVariable.Name;

        DeviceHub.GetInstance()?.Subscribe(this.GetVariableName(), this.OnWatchedObjectAdded);
    }

    public RemainingTimeVariable Handler()
    {
        return base.GetModel() as RemainingTimeVariable;
    }

    public string GetVariableName()
    {
        return this.inputVariableName;
    }

    public override void StopWatching()
    {
        base.StopWatching();
        DisposeCanceler();

        DeviceHub.GetInstance()?.Unsubscribe(this.GetVariableName(), this.OnWatchedObjectAdded);
    }

    public override IEnumerable<VariableBase> GetAllInputs()
    {
        return new[] { this };
    }

    public override Task ExecuteAsync(string data)
    {
        throw new NotSupportedException();
    }

    void CancelTimer()
    {
        if (this.cancelToken != null)
        {
            if (!this.cancelToken.IsCancellationRequested)
            {
                this.cancelToken.Cancel();
            }
        }
    }

    void CreateTimer()
    {
        this.cancelToken = new CancellationTokenSource();
        this.cancelWatcher = this.cancelToken.Token;
    }

    void DisposeCanceler()
    {
        if (this.cancelToken != null)
        {
            try
            {
                if (!this.cancelToken.IsCancellationRequested)
                {
                    this.cancelToken.Cancel();
                }

                this.cancelToken.Dispose();
            }
            catch { }

            this.cancelToken = null;
        }
    }

    /// <summary>
    /// Wakes the loop early; the loop replaces the cancelled source at the top of its next pass.
    /// </summary>
    void OnWatchedObjectAdded(object s, ChangeEventArgs2 e)
    {
        this.CancelTimer();
    }

    public void StartRefresh(CancellationToken cancellationToken)
    {
        this.DisposeCanceler();
        this.CreateTimer();

        Task.Run(() => this.RunRefreshLoop(cancellationToken));
    }

    async void RunRefreshLoop(CancellationToken cancellationToken)
    {
        // Zero on the first pass, so a value is published right away; later passes wait 60 seconds
        // unless a shorter wait is set below.
        int delayTime = 0;

        while (!cancellationToken.IsCancellationRequested)
        {
            if (this.cancelWatcher.IsCancellationRequested)
            {
                this.DisposeCanceler();
                this.CreateTimer();
            }

            try
            {
                // The cancellation exception is swallowed, so a wake-up or an outer cancel simply
                // moves on to recalculate.
                await Task.Delay(TimeSpan.FromSeconds(delayTime), this.cancelWatcher);
            }
            catch { }

            delayTime = 60;

            object pvToCheck = DeviceHub.GetInstance().GetVariableValue(this.GetVariableName());
            if (pvToCheck is DateTime)
            {
                var triggerDt = ((DateTime)pvToCheck).ToUniversalTime();
                var nowDt = DateTime.UtcNow;

                var now = triggerDt.Subtract(nowDt);

                string value;
                // For example, with 2h 5m 30s left, the next wait becomes 30 s and the time is
                // rounded up to 2h 6m, shown as "02:06". The next pass then lands on a whole
                // minute, and from there it waits 60 s.
                if (now.Ticks > 0)
                {
                    if (now.Seconds > 0)
                    {
                        delayTime = now.Seconds;

                        now = now.Add(TimeSpan.FromSeconds(60 - now.Seconds));
                    }

                    value = string.Format("{0:D2}:{1:D2}", (int)now.TotalHours, now.Minutes);
                }
                else
                {
                    // A target that is now or in the past is shown as "00:00".
                    now = TimeSpan.FromSeconds(0);
                    value = "00:00";
                }

                this.SendValueChanged(now, value);
            }
            else
            {
                this.SendValueChanged();
            }
        }
    }
}
