using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Net.Connectivity;

namespace AlveMex.Communication
{
	internal class KnxClient : BaseDeviceSource
	{
		KNXLib.KnxConnection _connection;

		public KnxConnectMethod ConnectMethod => (KnxConnectMethod)Data.ConnectMethod;
		public string GatewayAddress => Data.GatewayAddress;
		public int GatewayPort => Data.GatewayPort;
		public string MulticastAddress => Data.MulticastAddress;
		public int MulticastPort => Data.MulticastPort;
		public int Timeout => Data.Timeout;

		protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

		public KnxClient(Data.KnxClient data)
			: base(data, new DefaultVariableGenerator())
		{
		}

		public Data.KnxClient Data => base.Data as Data.KnxClient;

		public override bool CanMerge(BaseDeviceSource source)
		{
			return false;
		}

		public override bool CanSyncDeviceObjects => false;

		public override Data.IEditor CreateVariableEditor(Data.BaseDeviceVariable variableData)
		{
			return new KnxVariableEditor(this, variableData);
		}

		internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
		{
			return new KnxVariable(data as Data.KnxVariable);
		}

		protected override async Task Connect(CancellationToken cancellationToken)
		{
			// Close any existing connections
			if (_connection != null)
			{
				try
				{
					_connection.Dispose();
				}
				catch
				{
				}
			}

			switch (ConnectMethod)
			{
				case KnxConnectMethod.Routing:
					_connection = new KNXLib.KnxConnectionRouting(MulticastAddress, MulticastPort);
					break;
				case KnxConnectMethod.Tunneling:
					_connection = new KNXLib.KnxConnectionTunneling(GatewayAddress, GatewayPort);
					break;
				default:
					throw new NotImplementedException();
			}

			await _connection.Connect();

			_connected = true;

			_connection.KnxEventDelegate += HandleEventReceived;
			_connection.KnxStatusDelegate += HandleStatusReceived;
			_connection.KnxDisconnectedDelegate += DisconnectedEvent;
		}

		bool _connected;

		void DisconnectedEvent()
		{
			_connected = false;
		}


		protected override async Task Disconnect(CancellationToken cancellationToken)
		{
			// Close any existing conversation
			_statusAddress = null;
			_statusCompletionSource = null;

			if (_connection != null)
			{
				try
				{
					_connection.KnxEventDelegate -= HandleEventReceived;
					_connection.KnxStatusDelegate -= HandleStatusReceived;
					_connection.KnxDisconnectedDelegate -= DisconnectedEvent;
				}
				catch
				{
				}

				// try to disconnect, ignore if it times out
				try
				{
					// Bound the disconnect to 500 ms so teardown cannot hang.
					await _connection.Disconnect().TimeoutAfter(500);
				}
				catch
				{
				}

				_connection.Dispose();
				_connection = null;
			}

		}

		protected override async Task PrepareWorker(CancellationToken cancellationToken)
		{
			foreach (var variable in Variables.Cast<KnxVariable>())
			{
				// Drop stale requests so the initial poll does not trigger re-polls.
				variable.RequestedValue = null;
			}

			await SendStatusRequests(cancellationToken);
		}

		protected override async Task DoWork(CancellationToken cancellationToken)
		{
			// Shouldn't need this, but in case we get our StatusCompleted notification out of sync, 
			// lets clear it on a timer, and issue another status request.
			await Task.Delay(5000, cancellationToken);

			if (!_connected)
			{
				// Report a drop seen by DisconnectedEvent as a failure of the work step.
				throw new Exception("Disconnected");
			}

			// Look for variables we are out of sync with
			var outOfSync = Variables
				.Cast<KnxVariable>()
				.Where(v => !string.IsNullOrEmpty(v.ReadAddress) && !string.IsNullOrEmpty(v.RequestedValue) && v.RequestedValue != v.VariableValue)
				.FirstOrDefault();

			// If all in sync, just return and let the state machine wait before checking again
			if (outOfSync != null)
			{
				// Clear this first so each mismatch causes only one re-poll. Only the first
				// out-of-sync variable is handled each 5 s pass.
				outOfSync.RequestedValue = null;

				// Otherwise issue an update request, that should cause a notification event that will update the UI
				await SendStatusRequest(outOfSync.ReadAddress, cancellationToken);
			}
		}


		protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
		{
			if (value == null)
			{
				throw new ArgumentNullException();
			}

			var cv = (KnxVariable)variable;

			byte[] data;
			int dataLength;
			if (!string.IsNullOrEmpty(cv.DatapointType))
			{
				_connection.ToDataPoint(cv.DatapointType, value, out data, out int dataBits);
				dataLength = dataBits + 1;
			}
			else
			{
				// Without a datapoint type, the value is hyphen-separated hex, the same form
				// BitConverter.ToString produces below. For example, "01-FF" becomes { 0x01, 0xFF
				// }. Invalid hex throws.
				data = value.Split(new char[] { '-' }).Select(s => Convert.ToByte(s, 16)).ToArray();
				dataLength = data.Length;
			}

			// Set this before sending, so a reply that arrives during the write can already be
			// matched.
			cv.RequestedValue = value;

			await _connection.Action(cv.WriteAddress, data, dataLength);
		}

		void HandleEventReceived(string address, byte[] state)
		{
			UpdateVariables(address, state);
		}

		void HandleStatusReceived(string address, byte[] state)
		{
			UpdateVariables(address, state);

			// If we're waiting for the completion of a polled status request
			var completionSource = _statusCompletionSource;
			if (completionSource != null && _statusAddress == address)
			{
				// Notify our state machine to proceed with processing the next status request
				completionSource.TrySetResult(true);
			}
		}

		void UpdateVariables(string address, byte[] state)
		{
			foreach (var variable in Variables.Cast<KnxVariable>().Where(v => v.ReadAddress == address))
			{
				// If conversion fails, the variable is set to an empty string after the toast.
				string s = string.Empty;

				if (!string.IsNullOrEmpty(variable.DatapointType))
				{
					try
					{
						s = _connection.FromDataPoint(variable.DatapointType, state).ToString();
					}
					catch (Exception ex)
					{
						DeviceService.Current.DisplayToast(ex.Message);
					}
				}
				else
				{
					s = BitConverter.ToString(state);
				}

				// A reply matching the value the user picked confirms the write, so DoWork stops
				// treating this variable as out of sync.
				if (variable.RequestedValue == s)
				{
					variable.RequestedValue = null;
				}

				variable.SetVariable(s);
			}			
		}

		TaskCompletionSource<bool> _statusCompletionSource;
		string _statusAddress;

		async Task SendStatusRequests(CancellationToken cancellationToken)
		{
			var statusAddresses = Variables
				.Cast<KnxVariable>()
				.Where(v => !string.IsNullOrEmpty(v.ReadAddress))				
				.Select(v => v.ReadAddress)
				.Distinct();

			foreach (var address in statusAddresses)
			{
				bool statusSuccessful = await SendStatusRequest(address, cancellationToken);

				// try once more if failed before showing warning
				if (!statusSuccessful)
				{
					statusSuccessful = await SendStatusRequest(address, cancellationToken);
				}
				
				// A negative Timeout also suppresses the warning, so failures stay silent.
				if (!statusSuccessful && Timeout >= 0)
				{
					DeviceService.Current.DisplayToast(string.Format("Failed to get status for {0}", address));
				}
			}
		}

		async Task<bool> SendStatusRequest(string address, CancellationToken cancellationToken)
		{
			// A negative Timeout means never time out, but each poll still waits at most 3000 ms
			// so one silent address cannot stall the loop.
			int statusTimeout = Timeout >= 0 ? Timeout : 3000; // Default to 3s timeout if set to never

			// Request status for this address
			_statusAddress = address;
			_statusCompletionSource = new TaskCompletionSource<bool>();

			await _connection.RequestStatus(address);

			// Wait until the status response has been received before processing the next request
			if (!_statusCompletionSource.Task.Wait(statusTimeout, cancellationToken))
			{
				// Status msg not received
				_statusCompletionSource.TrySetResult(false);
				_statusAddress = null;
				_statusCompletionSource = null;

				return false;
			}

			_statusAddress = null;
			_statusCompletionSource = null;

			return true;
		}
	}
}
