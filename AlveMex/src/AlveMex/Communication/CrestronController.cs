/*
 * Connects to a Crestron control processor over TCP, optionally with TLS, and trades cresnet XML
 * messages to mirror digital, analog and serial joins into device variables. Connect resets every
 * variable to a default, sends the passcode request and waits for a connectResponse; code 0 marks
 * the session valid and asks for a full update. PrepareWorker then starts one background loop that
 * reads each message ending in </cresnet> and hands it to ProcessCresnetXml, which updates the
 * variables matching a join type and number. DoWork sends heartbeats and throws once the socket,
 * the session or that loop has dropped.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using AlveMex.Data;
using AlveMex.Net;
using System.Net.Mqtt.Sdk.Bindings;
using System.IO;
using AlveMex.Net.Connectivity;

namespace AlveMex.Communication
{
	class CrestronController : BaseDeviceSource
	{
		private const string DEVICE_SOURCE_CLEAR = "CLEAR_ALL";
		private const string INVALID_PASSCODE_MSG = "Invalid Crestron Passcode";
		/// <summary>
		/// The {0} placeholder is filled in Connect by Replace with the XML-escaped passcode.
		/// </summary>
		private const string CRESTRON_CONNECT_CMD = "<cresnet><control><comm><connectRequest><passcode>{0}</passcode><mode isAuthenticationRequired=\"false\" isDigitalRepeatSupported=\"true\" isHeartbeatSupported=\"true\" isProgramReadySupported=\"true\" isUnicodeSupported=\"false\"></mode></connectRequest></comm></control></cresnet>";
		private const string DISCONNECT_COMMAND = "<cresnet><control><comm><disconnectRequest></disconnectRequest></comm></control></cresnet>";
		private const string UPDATE_REQUEST_CMD = "<cresnet><data eom=\"false\" som=\"false\"><updateCommand><updateRequest></updateRequest></updateCommand></data></cresnet>";
		private const string HEARTBEAT_REQUEST_CMD = "<cresnet><control><comm><heartbeatRequest></heartbeatRequest></comm></control></cresnet>";

		private TcpChannelClient _socket;

		/// <summary>
		/// Set true only after a connectResponse with code 0; it gates outgoing writes from the
		/// view and the disconnect request.
		/// </summary>
		private bool _isValidConnection;
		/// <summary>
		/// True while MonitorJoins runs, so PrepareWorker never starts a second reader on the same
		/// stream; DoWork throws when it is false.
		/// </summary>
		private bool _monitoringJoins;

		public string HostName => Data.HostName;
		public int Port => Data.Port;
		public string Passcode => Data.Passcode;
		public bool Tls => Data.TLS;

		protected override bool CanConnect => NetworkInformation.IsAccessible(HostName, false);

		#region CONSTRUCTORS

		public AlveMex.Data.CrestronController Data => base.Data as AlveMex.Data.CrestronController;

		public CrestronController(AlveMex.Data.CrestronController data) : base(data, new CrestronVariableGenerator())
		{
		}

		#endregion

		public override bool CanMerge(BaseDeviceSource source) => false;

		public override bool CanSyncDeviceObjects => false;

		public override IEditor CreateDeviceEditor(Device device)
		{
			return new CrestronDeviceEditor(this, device);
		}

		internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
		{
			return new CrestronControllerVariable(data as AlveMex.Data.CrestronControllerVariable);
		}

		internal override bool ShowExceptionMessage => true;

		private string GetVariableID(CrestronControllerVariable variable)
		{
			return string.Format("{0}:{1}", (int)variable.JoinType, variable.JoinNumber);
		}


		protected override async Task Connect(CancellationToken cancellationToken)
		{
			_isValidConnection = false;

			// Defaults are applied before connecting so no variable keeps a value from an earlier
			// session until the update request is answered.
			foreach (CrestronControllerVariable variable in Variables)
			{
				switch (variable.JoinType)
				{
					case CrestronJoinType.Digital: variable.SetVariable("false"); break;
					case CrestronJoinType.Analog: variable.SetVariable("0"); break;
					default: variable.SetVariable(""); break;
				}
			}

			_socket = new TcpChannelClient(Tls);
			await _socket.ConnectAsync(HostName, Port).TimeoutAfter(10000);
			await WriteString(CRESTRON_CONNECT_CMD.Replace("{0}", EscapeXml(Passcode)));

			string input;
			// Messages other than connectResponse are read and dropped; if the socket closes
			// first, the loop ends with _isValidConnection still false and DoWork throws.
			while (_socket.Connected)
			{
				if ((input = await _socket.InputStream.ReadUntil("</cresnet>", cancellationToken)).IndexOf("<connectResponse>") != -1)
				{
					// Any response code other than 0 is treated as a rejected passcode.
					if (input.IndexOf("<code>0</code>") != -1)
					{
						_isValidConnection = true;
						await WriteString(UPDATE_REQUEST_CMD);
						break;
					}
					throw new Exception(INVALID_PASSCODE_MSG);
				}

			}
		}


		protected override Task PrepareWorker(CancellationToken cancellationToken)
		{
			if (!_monitoringJoins)
			{
				_monitoringJoins = true;
				// Not awaited: the async void loop runs in the background and reports its end only
				// through _monitoringJoins.
				MonitorJoins(cancellationToken);
			}
			return Task.FromResult(0);
		}

		public async void MonitorJoins(CancellationToken cancellationToken)
		{
			string data;
			try
			{
				while (_socket.Connected && !cancellationToken.IsCancellationRequested)
				{
					if ((data = await _socket.InputStream.ReadUntil("</cresnet>", cancellationToken)) != null)
					{
						// The declaration is removed and the message wrapped in one root element
						// so the reader can parse it as a single document.
						data = data.Replace("<?xml version=\"1.0\" encoding=\"utf-8\"?>", "");
						data = string.Format("<crestron>{0}</crestron>", data);
						ProcessCresnetXml(data);
					}
				}
			}
			catch { }
			finally
			{
				// Clearing the flag lets DoWork see the loop has stopped and lets a later
				// PrepareWorker start a new one.
				_monitoringJoins = false;
			}
		}

		protected override async Task Disconnect(CancellationToken cancellationToken)
		{
			// The disconnect request is best effort; its failure is ignored so the socket is still
			// disposed.
			if (_isValidConnection && CanConnect)
			{
				try
				{
					await WriteString(DISCONNECT_COMMAND);
				}
				catch { }
			}
			_isValidConnection = false;
			_socket.Dispose();
		}

		protected override async Task DoWork(CancellationToken cancellationToken)
		{
			if (!_socket.Connected)
				throw new Exception("Disconnected");

			if (!_isValidConnection)
				throw new Exception("Invalid connection");

			if (!_monitoringJoins)
				throw new Exception("Join monitoring stopped");

			// Each call sends one heartbeat and then waits 3000 ms, or less if cancelled.
			await WriteString(HEARTBEAT_REQUEST_CMD);
			await Task.Delay(3000, cancellationToken);
		}


		protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
		{
			CrestronControllerVariable crestronVariable = (CrestronControllerVariable)variable;

			string dataType;
			switch (crestronVariable.JoinType)
			{
				case CrestronJoinType.Digital: dataType = "bool"; break;
				case CrestronJoinType.Analog: dataType = "i32"; break;
				// Serial joins cannot be written from the view.
				default: throw new NotImplementedException();
			}
			if (_isValidConnection)
			{
				// For analog join 5 and value 100 this sends <cresnet><data><i32 id="5"
				// value="100"/></data></cresnet>; without a valid session the value is not sent.
				string updateCommand = "<cresnet><data><" + dataType + " id=\"" + crestronVariable.JoinNumber.ToString() + "\" value=\"" + EscapeXml(value) + "\"/></data></cresnet>";
				await WriteString(updateCommand);
			}
		}

		public void ProcessCresnetXml(string data)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.Async = false;

			try
			{
				using (XmlReader reader = XmlReader.Create(new StringReader(data), settings))
				{
					bool skipRead = false;
					// ReadInnerXml already moves the reader past the element, so skipRead makes
					// the loop inspect that current node instead of reading past it.
					while (skipRead || reader.Read())
					{
						skipRead = false;
						if (reader.NodeType == XmlNodeType.Element)
						{
							string xmlElementName = reader.Name;
							CrestronJoinType joinType = CrestronJoinType.Analog;
							bool processData = true;

							switch (xmlElementName)
							{
								case "bool": joinType = CrestronJoinType.Digital; break;
								case "i32": joinType = CrestronJoinType.Analog; break;
								case "string": joinType = CrestronJoinType.Serial; break;
								case "clearAll": processData = false; break;
								default: processData = false; break;
							}

							if (processData)
							{
								// A missing id becomes join 0 through Convert.ToInt32(null); a
								// non-numeric id throws and ends the message.
								int id = Convert.ToInt32(reader.GetAttribute("id"));
								string value = reader.GetAttribute("value");

								// Values may arrive as element content instead of a value
								// attribute.
								if (value == null)
								{
									value = reader.ReadInnerXml();
									skipRead = true;
								}

								RefreshVariables(joinType, id, value);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Only the message is kept; MonitorJoins catches this and its loop ends.
				throw new Exception(ex.Message);
			}
		}


		private void RefreshVariables(CrestronJoinType joinType, int joinNumber, string value)
		{
			// Every variable matching both type and number is updated; with no match nothing
			// happens.
			foreach (CrestronControllerVariable variable in Variables.Cast<CrestronControllerVariable>().Where(v => v.JoinType == joinType && v.JoinNumber == joinNumber))
			{
				variable.SetVariable(value);
			}
		}

		private static string EscapeXml(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;

			// Ampersands are replaced first so the entities added by later replacements are not
			// escaped again, e.g. a<b becomes a&lt;b.
			return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
		}

		private async Task WriteString(string input)
		{
			// Writes on a closed socket are dropped without error.
			if (_socket.Connected)
			{
				byte[] writeBuffer = Encoding.UTF8.GetBytes(input);
				await _socket.OutputStream.WriteAsync(writeBuffer, 0, writeBuffer.Length);
				_socket.OutputStream.Flush();
			}
		}
	}
}
