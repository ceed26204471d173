/*
 * Runs a named list of actions when its scene triggers become active. The constructor subscribes
 * to each trigger's IsActiveChanged and then initializes it; every change re-evaluates the
 * conditions and, if they pass, schedules the actions on the main thread. Dispose detaches and
 * disposes the triggers, so the handlers stop firing once the controller is no longer used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using TriggersOperator = AlveMex.Data.TriggersOperator;

namespace AlveMex.App.Interactivity
{
    internal class SceneController
    {
        #region Properties

        internal IReadOnlyList<ActionBase> Actions { get; }

        internal IReadOnlyList<SceneTrigger> Conditions { get; }

        internal TriggersOperator ConditionsOperator { get; }

        internal string Name { get; }

        #endregion

        #region Constructors

        public SceneController(string name, IReadOnlyList<ActionBase> actions, IReadOnlyList<SceneTrigger> conditions, TriggersOperator conditionsOperator)
        {
            Name = name;
            Actions = actions;
            Conditions = conditions;
            ConditionsOperator = conditionsOperator;
            foreach (SceneTrigger sceneTrigger in Conditions)
            {
                // Subscribing before Initialize lets any change raised during initialization
                // already reach this controller.
                sceneTrigger.IsActiveChanged += OnIsActiveChanged;
                sceneTrigger.Initialize();
            }
        }

        #endregion

        #region Instance methods

        public void Dispose()
        {
            if (Conditions != null)
            {
                foreach (SceneTrigger sceneTrigger in Conditions)
                {
                    sceneTrigger.IsActiveChanged -= OnIsActiveChanged;
                    sceneTrigger.Dispose();
                }
            }
        }

        private void EvaluateConditions(SceneTrigger condition)
        {
            CancellationToken cancellationToken = App.Current.SleepCancellationToken;
            // With All, every trigger must be active; otherwise only the trigger that just changed
            // counts, so one of three turning active starts the scene even while the other two are
            // inactive.
            bool shouldStart = ConditionsOperator == TriggersOperator.All
                ? Conditions.All(x => x.IsActive)
                : condition.IsActive;
            if (shouldStart && !cancellationToken.IsCancellationRequested)
            {
                // The token is captured before dispatch, so actions queued just before the app
                // sleeps still see its cancellation.
                Device.BeginInvokeOnMainThread((Action)(() =>
                {
                    ExecuteActions(cancellationToken);
                }));
            }
        }

        public async void ExecuteActions(CancellationToken cancellationToken)
        {
            try
            {
                foreach (ActionBase action in Actions)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return;
                    await action.Invoke(null, cancellationToken);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown as a toast unless they stem from cancellation, since an async
                // void method would otherwise let them escape.
                if (!cancellationToken.IsCancellationRequested && !(ex is TaskCanceledException) && !(ex is OperationCanceledException))
                    AppManagerBase.Current.ShowToast(ex.Message);
            }
        }

        #endregion

        #region Events

        private void OnIsActiveChanged(object sender, EventArgs e)
        {
            if (sender is SceneTrigger sceneTrigger)
                EvaluateConditions(sceneTrigger);
        }
        #endregion
    }
}
