/*
 * Keeps a device variable's current value as a display string plus an optional typed object, and
 * announces changes through an optional script and a variable reference event. Every setter
 * funnels into SetVariablePrivate, which honours a pending change. ApplyPendingChange shows a
 * requested value at once, saves the real one and starts a ten-second timer. A matching report
 * from the device confirms the request; other reports are only saved until the timer runs out,
 * after which RevertPendingChange restores the saved value.
 */
using System;
using System.Collections.Generic;
using AlveMex.App;
using AlveMex.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal abstract class BaseDeviceVariable
	{
		internal string VariableValue { get; private set; }
		internal string Unit { get; private set; }
		internal VariableReference VariableReference { get; set; }
		internal object TypedValue { get; private set; }
		object _actualTypedValue;
		string _actualStringValue;
		bool _pendingChange;
		CancellationTokenSource _pendingChangeCTS;

		internal virtual Object GetTypedValue(bool forJavaScript)
        {
			// TimeSpan values are not passed to JavaScript; in that case the string is converted
			// instead.
			if (TypedValue != null && (!forJavaScript || !(TypedValue is TimeSpan)))
				return TypedValue;
			return ConvertStringToTypedValue(VariableValue);
		}

		/// <summary>
		/// Only the exact lowercase "true" and "false" become bool. Anything double.TryParse
		/// accepts becomes a double, so "12.5" gives 12.5. Anything else stays a string.
		/// </summary>
		internal static object ConvertStringToTypedValue(string value)
        {
			if (value == null)
				return null;
			if (value == "true")
				return true;
			if (value == "false")
				return false;
			if (double.TryParse(value, out double doubleValue))
				return doubleValue;
			return value;
		}

		public string Name { get; }

		public virtual AlveMex.Data.BaseDeviceVariable Data { get; }

		public virtual IEnumerable<BaseDeviceVariable> GetChildVariables() => new BaseDeviceVariable[0];

		public BaseDeviceVariable(AlveMex.Data.BaseDeviceVariable data)
		{
			Data = data;
			Name = data.Name;
		}

		public virtual bool IgnoreStatusForVoice() => false;

		public BaseDeviceSource VariableSource { get; private set; }

		protected DeviceService Service => DeviceService.Current;

		public virtual void Dispose()
		{
		}

		public virtual bool providesStatus() => true;

		public void Initialize(BaseDeviceSource source)
		{
			VariableSource = source;
		}

		/// <summary>
		/// Null resets the variable. An unsupported type only shows a toast and leaves the current
		/// value unchanged.
		/// </summary>
		public void SetVariableWithObjectValue(object value)
		{
            if (value == null)
            {
				ResetVariable();
				return;
			}
			if (value is bool)
			{
				var boolValue = (bool)value;
				SetVariable(boolValue);
			}
			else if (value is double)
			{
				var doubleValue = (double)value;
				SetVariable(doubleValue);
			}
			else if (value is int)
			{
				var intValue = (int)value;
				SetVariable(intValue);
			}
			else if (value is DateTime)
			{
				var dateTimeValue = (DateTime)value;
				SetVariable(dateTimeValue);
			}
			else if (value is Array)
			{
				var arrayValue = value as Array;
				SetVariable(arrayValue);
			}
			else if (value is string)
			{
				var stringValue = value.ToString();
				SetVariable(stringValue);
			}
			else
				DeviceService.Current.DisplayToast("Unsupported variable data type");
		}

		public void SetVariable(string newValue, string unit)
		{
			Unit = unit;
			SetVariable(newValue);
		}

		public void SetVariable(double? newValue, string unit)
		{
			Unit = unit;
			SetVariable(newValue);
		}

		public void SetUnit(string unit)
        {
			Unit = unit;
		}

		public void SetVariable(string newValue) => SetVariablePrivate(null, newValue);

		public void SetVariable(DateTime? utcDateTime)
		{
			if (!utcDateTime.HasValue)
			{
				ResetVariable();
				return;
			}
			var localTime = utcDateTime.Value.ToLocalTime();
			// The typed value is the local time, and the string uses the regional culture's "G"
			// format.
			SetVariablePrivate(localTime, localTime.ToString("G", DeviceService.Current.AppManager.RegionalFormatCulture));
		}

		public void SetVariable(TimeSpan newValue, string formattedString) => SetVariablePrivate(newValue, formattedString);

		/// <summary>
		/// The string itself becomes the typed value, so GetTypedValue returns it without
		/// converting it to bool or number.
		/// </summary>
		public void SetVariableString(string newValue) => SetVariablePrivate(newValue, newValue);

		public void SetVariable(int newValue) => SetVariablePrivate(newValue, newValue.ToString());

		public void SetVariable(double? newValue) => SetVariablePrivate(newValue, newValue?.ToString());

		/// <summary>
		/// Lowercased so the string matches the "true" and "false" that ConvertStringToTypedValue
		/// recognises.
		/// </summary>
		public void SetVariable(bool? newValue) => SetVariablePrivate(newValue, newValue?.ToString().ToLower());

		/// <summary>
		/// Also ends any pending change, so no revert happens later.
		/// </summary>
		public void ResetVariable()
		{
			SetVariablePrivate2(null, null);
			StopWaitingForChange();
		}

		/// <summary>
		/// The array is serialised as compact JSON, so int[]{1,2} gives "[1,2]". If serialisation
		/// throws, the exception message becomes the string while the array stays the typed value.
		/// </summary>
		public void SetVariable(Array newValue)
		{
			string valueString = null;
			if (newValue != null)
			{
				try
				{
					var jsonArray = JArray.FromObject(newValue);
					valueString = jsonArray.ToString(Formatting.None);
				}
				catch (Exception ex)
				{
					valueString = ex.Message;
				}
			}
			SetVariablePrivate(newValue, valueString);
		}

		void SetVariablePrivate(Object typedValue, string newValue)
		{
			// While a change is pending, only a report equal to the displayed requested value ends
			// it.
			if (_pendingChange)
			{
				if (newValue == VariableValue)
				{
                    SetVariablePrivate2(typedValue, newValue);
					StopWaitingForChange();
				}
				else
				{
					// Change request is still pending, only remember actual value
					_actualTypedValue = typedValue;
					_actualStringValue = newValue;
				}
				return;
			}

			SetVariablePrivate2(typedValue, newValue);
		}

		/// <summary>
		/// The typed value is always replaced. Only a change in the string runs the ValueChanged
		/// script and raises the event, so a new typed value with the same string raises nothing.
		/// </summary>
		void SetVariablePrivate2(Object typedValue, string newValue)
		{
			TypedValue = typedValue;
			var oldValue = VariableValue;
			if (oldValue != newValue)
			{
				VariableValue = newValue;
				if (!String.IsNullOrEmpty(Data.ValueChanged))
				{
					var scriptVariables = new Dictionary<string, Object>
					{
						{ "e", new AppValueChangedEventArgs(oldValue, newValue) }
					};
					Service.RunScript(Data.ValueChanged, scriptVariables);
				}

				RaiseVariableChanged();
			}
		}

		// Called to propagate change of a variable that is not directly reported by its adapter to the outside world.
		public void RaiseVariableChanged() => VariableReference?.RaiseEvent(this, new VariableChangedArgs(Name, VariableValue));

		public bool HasSubscribers => VariableReference?.HasSubscribers ?? false;

		public bool PendingChange => _pendingChange;

		/// <summary>
		/// The real values are saved only on the first request. A second request before
		/// confirmation therefore still reverts to the device's value. Each request restarts the
		/// ten-second timer.
		/// </summary>
		public void ApplyPendingChange(string value)
		{
			if (value != VariableValue)
			{
				if (!_pendingChange)
				{
					_pendingChange = true;
					_actualTypedValue = TypedValue;
					_actualStringValue = VariableValue;
				}
				// A null typed value makes GetTypedValue derive the value from the string.
				SetVariablePrivate2(null, value);
				ResetPendingChangeCTS();
				_pendingChangeCTS = new CancellationTokenSource();
				WaitForChange(_pendingChangeCTS.Token);
			}
		}
		void ResetPendingChangeCTS()
        {
			if (_pendingChangeCTS != null)
			{
				if (!_pendingChangeCTS.IsCancellationRequested)
					_pendingChangeCTS.Cancel();
				_pendingChangeCTS.Dispose();
				_pendingChangeCTS = null;
			}
		}

		public void RevertPendingChange()
		{
			if (_pendingChange)
			{
				SetVariablePrivate2(_actualTypedValue, _actualStringValue);
				StopWaitingForChange();
			}
		}

		void StopWaitingForChange()
		{
			ResetPendingChangeCTS();
			_pendingChange = false;
		}

		/// <summary>
		/// async void returns to the caller at the await. If the token is cancelled, Task.Delay
		/// throws, which skips the revert, and the exception is swallowed below.
		/// </summary>
		async void WaitForChange(CancellationToken cancellationToken)
		{
			try
			{
				const int Timeout = 10000;
				await Task.Delay(Timeout, cancellationToken);
				RevertPendingChange();
			}
			catch
			{
				// The task will be canceled if the change is no longer pending
			}
		}
    }
}
