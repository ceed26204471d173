/*
 * Holds the event triggers for one element and runs them on demand. ManualEventController has no
 * event source of its own and runs only through ExecuteEvent. Each run cancels the previous one,
 * then runs the triggers whose conditions hold, awaiting every action in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveMex.App.Extensions;
using System.Threading;
using AlveMex.App.Interactivity;

namespace AlveMex.App.PropertyControllers
{
	class ManualEventController : EventControllerBase
	{
		public ManualEventController(ElementController viewController) : base(viewController)
		{
		}
	}

	abstract class EventControllerBase
	{
		private CancellationTokenSource _cts;
		private readonly ElementController _viewController;
		private readonly IList<EventTrigger> _eventTriggers;

		public EventControllerBase(ElementController viewController)
		{
			_viewController = viewController;
			_eventTriggers = new List<EventTrigger>();
		}

		public void AddEventTrigger(EventTrigger eventTrigger)
		{
			_eventTriggers.Add(eventTrigger);
		}

		public async Task ExecuteEvent()
		{
			await Run();
		}

		protected async Task Run()
		{
			// Starting a new run cancels and replaces the previous token, so an older run stops
			// before its next action.
			if (_cts != null)
			{
				_cts.Cancel();
				_cts.Dispose();
				_cts = null;
			}
			// Linked to the app's sleep token, so going to sleep also stops the running actions.
			_cts = CancellationTokenSource.CreateLinkedTokenSource(App.Current.SleepCancellationToken);
			var token = _cts.Token;
			// Conditions are checked once at the start, and the matching triggers are copied, so
			// triggers added during the run don't affect it.
			foreach (var eventTrigger in _eventTriggers.Where(x => x.Conditions == null || ConditionEvaluator.AreConditionsTrue(_viewController, x.Conditions)).ToArray())
			{
				await RunActions(eventTrigger, token);
			}
		}

		private async Task RunActions(EventTrigger eventTrigger, CancellationToken cancellationToken)
		{
			try
			{
				foreach (var action in eventTrigger.Actions)
				{
					if (cancellationToken.IsCancellationRequested)
					{
						break;
					}
					await action.Invoke(_viewController, cancellationToken);
				}
			}
			catch (Exception ex)
			{
				// Cancellation ends the actions silently. Any other failure shows its message as a
				// toast and skips the trigger's remaining actions.
				if (!cancellationToken.IsCancellationRequested && !(ex is TaskCanceledException) && !(ex is OperationCanceledException))
				{
					AppManagerBase.Current.ShowToast(ex.Message);
				}
			}
		}
	}
}
