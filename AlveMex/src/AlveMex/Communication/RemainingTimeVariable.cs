/*
 * Keeps a variable showing the time left until the DateTime held in another variable, as a
 * TimeSpan plus an "HH:MM" label. Start runs a background loop that recomputes it about once a
 * minute and aligns its wait to minute boundaries. Any change of the input variable cancels the
 * current wait, so the loop recomputes at once with a new token source. Dispose cancels the wait
 * and removes the change handler.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class RemainingTimeVariable : IInternalVariable
    {
        private CancellationTokenSource _delayCancellationTokenSource;
        /// <summary>
        /// Starts as CancellationToken.None, which is never cancelled, so the loop works before
        /// Start has built a source.
        /// </summary>
        private CancellationToken _delayCancellationToken = CancellationToken.None;

        public new Data.RemainingTimeVariable Data => base.Data as Data.RemainingTimeVariable;
        public string InputVariable { get; }

        public RemainingTimeVariable(Data.RemainingTimeVariable variableData)
            : base(variableData)
        {
            this.InputVariable = variableData.InputVariable.Name;

            // Subscribes to the input variable; Dispose removes the same handler.
            DeviceService.Current?.AddVariableChanged(this.InputVariable, OnInputVariableChanged);
        }

        public override void Dispose()
        {
            base.Dispose();

            this.DisposeDelayCancellationTokenSource();

            DeviceService.Current?.RemoveVariableChanged(this.InputVariable, OnInputVariableChanged);
        }

        public override IEnumerable<BaseDeviceVariable> GetChildVariables()
        {
            // Reports the input variable as its only child.
            yield return this.Service.GetVariable(this.InputVariable);
        }

        public override Task SetVariableFromView(string value)
        {
            throw new NotSupportedException();
        }

        private void CancelCurrentTask()
        {
            if (this._delayCancellationTokenSource != null && !this._delayCancellationTokenSource.IsCancellationRequested)
                this._delayCancellationTokenSource.Cancel();
        }

        private void CreateDelayCancellationTokenSource()
        {
            this._delayCancellationTokenSource = new CancellationTokenSource();
            this._delayCancellationToken = this._delayCancellationTokenSource.Token;
        }

        private void DisposeDelayCancellationTokenSource()
        {
            if (this._delayCancellationTokenSource != null)
            {
                try
                {
                    if (!this._delayCancellationTokenSource.IsCancellationRequested)
                        this._delayCancellationTokenSource.Cancel();

                    this._delayCancellationTokenSource.Dispose();
                }
                catch { }

                this._delayCancellationTokenSource = null;
            }
        }

        private void OnInputVariableChanged(object sender, VariableChangedArgs e)
        {
            this.CancelCurrentTask();
        }

        public void Start(CancellationToken cancellationToken)
        {
            // Cancels and disposes the previous source, so an earlier loop's pending wait ends;
            // the new loop then waits on a fresh token.
            this.DisposeDelayCancellationTokenSource();

            this.CreateDelayCancellationTokenSource();

            Task.Run(() => TimeUpdater(cancellationToken));
        }

        /// <summary>
        /// The outer token is not passed to Task.Delay, so a stop is noticed only at the top of the
        /// loop, after the current wait ends or an input change cancels it.
        /// </summary>
        private async void TimeUpdater(CancellationToken cancellationToken)
        {
            int delay = 0;

            while (!cancellationToken.IsCancellationRequested)
            {
                // A cancelled token would make every later Task.Delay end at once, so it is
                // replaced before waiting.
                if (this._delayCancellationToken.IsCancellationRequested)
                {
                    this.DisposeDelayCancellationTokenSource();
                    this.CreateDelayCancellationTokenSource();
                }

                try
                {
                    // The first pass waits 0 seconds, so the value is set right after Start; the
                    // swallowed exception is the wake-up caused by an input change.
                    await Task.Delay(TimeSpan.FromSeconds(delay), this._delayCancellationToken);
                }
                catch { }

                delay = 60;

                var time = DeviceService.Current.GetVariableActualValue(this.InputVariable);

                if (time is DateTime dateTime)
                {
                    string labelTime;
                    var utc = dateTime.ToUniversalTime();
                    var now = DateTime.UtcNow;
                    var timeSpan = utc.Subtract(now);

                    if (timeSpan.Ticks > 0)
                    {
                        // Rounds up to the next whole minute and wakes when that boundary is
                        // reached. With 1:05:20 left, delay becomes 20 and the span becomes
                        // 1:06:00, giving "01:06"; twenty seconds later 1:05:00 gives "01:05".
                        // Under one second left, Seconds is 0 and the label reads "00:00".
                        if (timeSpan.Seconds > 0)
                        {
                            delay = timeSpan.Seconds;
                            timeSpan = timeSpan.Add(TimeSpan.FromSeconds(60 - timeSpan.Seconds));
                        }

                        // Total hours keep counting past 24, so 26 hours and 3 minutes shows
                        // "26:03".
                        labelTime = $"{((int)timeSpan.TotalHours):D2}:{timeSpan.Minutes:D2}";
                    }
                    else
                    {
                        timeSpan = TimeSpan.FromSeconds(0);
                        labelTime = "00:00";
                    }

                    this.SetVariable(timeSpan, labelTime);
                }
                else
                {
                    // A value that is not a DateTime, including none at all, resets the variable.
                    this.ResetVariable();
                }
            }
        }
    }
}
