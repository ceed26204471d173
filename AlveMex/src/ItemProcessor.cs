/*
 * Runs registered items against the watch host, one run at a time. Each run cancels the previous
 * run and links a new token to the app's sleep token. It keeps items whose state is null or
 * matches, then awaits each item's handlers in order, stopping once cancellation is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.App;

internal abstract class ItemProcessor
{
	private CancellationTokenSource CancellationTokenSource;
	private readonly ElementHost Watch;
	private readonly IList<Item> WatchActions;

	public ItemProcessor(ElementHost watch)
	{
		Watch = watch;
		WatchActions = new List<Item>();
	}

	public void AddItem(Item watchAction)
	{
		WatchActions.Add(watchAction);
	}

	public async Task ExecuteAsync()
	{
		await PrepareAsync();
	}

	protected async Task PrepareAsync()
	{
		// Cancelling here means that a run still awaiting handlers stops at its next cancellation
		// check, so two runs don't keep executing together.
		if (CancellationTokenSource != null)
		{
			CancellationTokenSource.Cancel();
			CancellationTokenSource.Dispose();

			CancellationTokenSource = null;
		}

		CancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(AlveMex.App.App.Current.SleepCancellationToken);
		CancellationToken cancellationToken = CancellationTokenSource.Token;

		// ToArray snapshots the matches before any handler runs, so AddItem calls made during the
		// loop don't alter this run.
		Item[] watchActions = WatchActions.Where(HasMatchingConditions).ToArray();

		foreach (Item watchAction in watchActions)
		{
			if (cancellationToken.IsCancellationRequested)
			{
				break;
			}

			await NotifyHandlersAsync(watchAction, cancellationToken);
		}
	}

	private async Task NotifyHandlersAsync(Item watchAction, CancellationToken cancellationToken)
	{
		try
		{
			foreach (ItemHandler action in watchAction.GetActions())
			{
				if (cancellationToken.IsCancellationRequested)
				{
					break;
				}

				await action.ExecuteAsync(Watch, cancellationToken);
			}
		}
		catch (Exception e)
		{
			// Failures caused by cancellation are dropped silently. Any other exception shows a
			// toast, skips that item's remaining handlers, and lets later items still run.
			if (!cancellationToken.IsCancellationRequested && !(e is TaskCanceledException) && !(e is OperationCanceledException))
			{
				AppManagerBase.Current.ShowToast(e.Message);
			}
		}
	}

	private bool HasMatchingConditions(Item a)
	{
		// An item with no state always qualifies.
		return a.GetState() == null || AccessChecker.Match(Watch, a.GetState());
	}
}
