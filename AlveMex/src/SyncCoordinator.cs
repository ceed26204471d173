/*
 * Runs a list of item handlers in order whenever watched conditions become true. The constructor
 * subscribes to each watcher's PropertyChanged and registers its callback. A change triggers
 * CheckToggle, which starts a run on the main thread unless the app's sleep token is cancelled.
 * Detach undoes both the subscription and the registration for every watcher.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

internal sealed class SyncCoordinator
{
    #region Fields

    private readonly IReadOnlyList<SyncWatcher> lambdaProperties;

    private readonly IReadOnlyList<ItemHandler> triggerValues;

    private readonly SyncMode booleanOperator;

    private readonly string name;
    #endregion

    #region Constructors

    public SyncCoordinator(string name, IReadOnlyList<ItemHandler> triggerValues, IReadOnlyList<SyncWatcher> lambdaProperties, SyncMode booleanOperator)
    {
        this.name = name;
        this.triggerValues = triggerValues;
        this.lambdaProperties = lambdaProperties;
        this.booleanOperator = booleanOperator;

        // Subscription comes before RegisterCallback, so any change raised once the callback is
        // registered is already handled.
        foreach (var lambdaCondition in GetWatchers())
        {
            lambdaCondition.PropertyChanged += LambdaCondition_PropertyChanged;
            lambdaCondition.RegisterCallback();
        }
    }

    #endregion

    #region Properties

    internal IReadOnlyList<ItemHandler> GetTasks() => triggerValues;

    internal IReadOnlyList<SyncWatcher> GetWatchers() => lambdaProperties;

    internal SyncMode GetMode() => booleanOperator;

    internal string GetName() => name;
    #endregion

    #region Methods

    /// <summary>
    /// Unregister callbacks and unsubscribe from property changes
    /// </summary>
    public void Detach()
    {
        if (GetWatchers() != null)
        {
            foreach (var lambdaCondition in GetWatchers())
            {
                lambdaCondition.PropertyChanged -= LambdaCondition_PropertyChanged;
                lambdaCondition.UnregisterCallback();
            }
        }
    }

    /// <summary>
    /// Check condition and trigger actions
    /// </summary>
    /// <param name="sender">watcher that raised the property changed event</param>
    private void CheckToggle(SyncWatcher sender)
    {
        // The token is read once, so the check and the run it starts share the same token.
        var sleepCancellationToken = AlveMex.App.App.Current.SleepCancellationToken;
        // With And, watchers A met and B unmet give no run even when A raised the change; in any
        // other mode, A raising with its own conditions met is enough.
        if ((GetMode() == SyncMode.And ? GetWatchers().All(lc => lc.AreConditionsMet()) : sender.AreConditionsMet()) && !sleepCancellationToken.IsCancellationRequested)
        {
            // RunAsync is async void, so this only queues the run and nothing awaits it.
            Device.BeginInvokeOnMainThread(() => RunAsync(sleepCancellationToken));
        }
    }

    /// <summary>
    /// Trigger actions
    /// </summary>
    public async void RunAsync(CancellationToken sleepCancellationToken)
    {
        try
        {
            foreach (var triggerValue in GetTasks())
            {
                // Checked before each handler, so a sleep skips the rest of the list; a handler
                // already running sees only the token passed to it.
                if (sleepCancellationToken.IsCancellationRequested)
                {
                    break;
                }
                // Handlers run one after another, and an exception from one skips all that follow.
                await triggerValue.ExecuteCommandAsync(null, sleepCancellationToken);
            }
        }
        catch (System.Exception ex)
        {
            // Cancellation exceptions, and any error once sleep is requested, are dropped
            // silently; other errors show their message as a toast.
            if (!sleepCancellationToken.IsCancellationRequested && !(ex is System.Threading.Tasks.TaskCanceledException) && !(ex is System.OperationCanceledException))
            {
                AlveMex.App.AppManagerBase.Current.ShowToast(ex.Message);
            }
        }
    }

    #endregion

    #region Event handlers

    private void LambdaCondition_PropertyChanged(object sender, System.EventArgs e)
    {
        // Events whose sender is not a SyncWatcher are ignored.
        var lambdaCondition = sender as SyncWatcher;

        if (lambdaCondition != null)
        {
            CheckToggle(lambdaCondition);
        }
    }
    #endregion
}
