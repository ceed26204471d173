/*
 * Subscribes by reflection to a named event of the controller's element and runs the base class's
 * triggers whenever it fires. The constructor builds a delegate to OnEventTriggered of the event's
 * handler type and attaches it, and Dispose removes that same delegate.
 */
using System;
using System.Reflection;
using AlveMex.App.Interactivity;
using System.Linq;
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	sealed class EventController : EventControllerBase, IDisposable
	{
		/// <summary>
		/// Looked up once by name, and Single requires exactly one non-public method with that
		/// name.
		/// </summary>
		static readonly MethodInfo s_handlerinfo = typeof(EventController).GetRuntimeMethods().Single(mi => mi.Name == nameof(OnEventTriggered) && !mi.IsPublic);

		private readonly EventInfo _eventinfo;
		private readonly Delegate _handlerdelegate;
		private readonly BindableObject _bindable;

		public EventController(ElementController viewController, string eventName) : base(viewController)
		{
			_bindable = viewController.Element;

			try
			{
				// If the event is missing or OnEventTriggered can't bind to its handler type, an
				// exception is thrown here and logged below. The delegate field then stays null,
				// so Dispose detaches nothing.
				_eventinfo = _bindable.GetType().GetRuntimeEvent(eventName);
				_handlerdelegate = s_handlerinfo.CreateDelegate(_eventinfo.EventHandlerType, this);

				if (_eventinfo != null && _handlerdelegate != null)
				{
					_eventinfo.AddEventHandler(_bindable, _handlerdelegate);
				}
			}
			catch (Exception)
			{
				AlveMex.Log.Logger.LogError("Can not attach EventTrigger '" + eventName + "'. Check if the handler exists and if the signature is right.");
			}
		}

		public void Dispose()
		{
			if (_eventinfo != null && _handlerdelegate != null)
			{
				_eventinfo.RemoveEventHandler(_bindable, _handlerdelegate);
			}
		}

		/// <summary>
		/// These attributes keep the method and its name intact, so the reflection lookup above
		/// still finds it.
		/// </summary>
		[System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
		[Xamarin.Forms.Internals.Preserve]
		private async void OnEventTriggered(object sender, EventArgs e)
		{
			await Run();
		}
	}
}
