/*
 * Runs the stored script text through App.Current.RunScript with the element's context controller,
 * or with null when there is no element. The call is synchronous, so a completed task is returned.
 */
namespace AlveMex.App.Interactivity
{
    using System.Threading;
    using System.Threading.Tasks;


    internal class ScriptAction : ActionBase
    {
        public string Script { get; set; }

        public ScriptAction(string script)
        {
            this.Script = script;
        }

        protected override Task InvokeInternal(ElementController elementController, CancellationToken cancellationToken)
        {
            AlveMex.App.App.Current.RunScript(this.Script, elementController?.ContextController, null);

            return Task.FromResult(0);
        }
    }
}
