/*
 * Base for interactive actions: Invoke runs the subclass's InvokeInternal only when Conditions is
 * null or every condition passes ConditionEvaluator; otherwise it returns without doing anything.
 */
namespace AlveMex.App.Interactivity
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    internal abstract class ActionBase
    {
        protected abstract Task InvokeInternal(ElementController elementController, CancellationToken cancellationToken);

        public string Name { get; set; }
        internal List<Condition> Conditions { get; set; }

        public async Task Invoke(ElementController elementController, CancellationToken cancellationToken) 
        {
            // An empty list also passes, because AreConditionsTrue starts from true.
            if (this.Conditions == null || ConditionEvaluator.AreConditionsTrue(elementController, this.Conditions)) 
            {
                await InvokeInternal(elementController, cancellationToken);
            }
        }
    }
}
