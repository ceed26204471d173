/*
 * Waits Interval milliseconds through Task.Delay; cancelling the token ends the wait early with a
 * TaskCanceledException, which propagates out of Invoke.
 */
namespace AlveMex.App.Interactivity
{
    using System.Threading;
    using System.Threading.Tasks;

    internal class DelayAction : ActionBase
    {
        public int Interval { get; }

        public DelayAction(int interval)
        {
            this.Interval = interval;
        }

        protected override async Task InvokeInternal(ElementController elementController, CancellationToken cancellationToken)
        {
            await Task.Delay(this.Interval, cancellationToken);
        }
    }
}
