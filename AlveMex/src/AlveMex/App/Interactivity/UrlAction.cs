/*
 * Stores a URL string; invoking the action returns an already completed task without further work.
 */
namespace AlveMex.App.Interactivity
{
    using System.Threading;
    using System.Threading.Tasks;

    internal class UrlAction : ActionBase
    {
        public string Url { get; }

        public UrlAction(string url)
        {
            this.Url = url;
        }

        protected override Task InvokeInternal(ElementController elementController, CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
    }
}
