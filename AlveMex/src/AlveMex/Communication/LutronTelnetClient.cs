/*
 * Connects to a lighting controller's Telnet integration port, logs in, and then keeps one socket
 * open for both directions. Connect runs the login exchange. PrepareWorker then starts a
 * background reader that turns "~OUTPUT" and "~DEVICE" reports into variable updates, and sends a
 * status query for every variable marked Query. DoWork runs every 40 seconds as a health check and
 * re-queries one variable. The MonitoringEvents flag is shared state: Connect clears it, the
 * reader sets it and clears it again on failure, and DoWork reports an error when it is false.
 */
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Sockets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    /// <summary>
    /// Each variable is addressed by Command, IntegrationID, ComponentNumber and ActionNumber, the
    /// same fields the controller uses in its comma-separated messages.
    /// </summary>
    class LutronTelnetClient : BaseDeviceSource
    {
        private const int Port = 23;

        internal string HostName => Data.HostName;
        internal string Login => Data.Login;
        internal string Password => Data.Password;
        internal int QueryDelay => Data.QueryDelay;

        private bool MonitoringEvents { get; set; }
        private StreamSocket Socket { get; set; }

        /// <summary>
        /// Connecting is only attempted when the configured host is reachable on the network.
        /// </summary>
        protected override bool CanConnect => NetworkInformation.IsAccessible(HostName);

        public override bool CanSyncDeviceObjects => false;

        public override bool CanAddDeviceObjects => true;

        public new AlveMex.Data.LutronTelnetClient Data => base.Data as AlveMex.Data.LutronTelnetClient;

        /// <summary>
        /// One StreamSocket is created here and reused across every Connect and Disconnect cycle.
        /// </summary>
        public LutronTelnetClient(AlveMex.Data.LutronTelnetClient data)
            : base(data, new LutronTelnetVariableGenerator())
        {
            Socket = new StreamSocket();
        }

        /// <summary>
        /// The cast requires source to be a LutronTelnetClient; any other type throws
        /// InvalidCastException. Sources merge when they have the same host name.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            return HostName == ((LutronTelnetClient)source).HostName;
        }

        public override IEditor CreateDeviceEditor(Device device)
        {
            // Devices not yet stored in Data.Devices get the Telnet-specific editor; stored
            // devices fall back to the base editor.
            if(!(Data.Devices.Contains(device)))
                return new LutronTelnetDeviceEditor(this, device);

            return base.CreateDeviceEditor(device);
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new LutronTelnetVariable(data as AlveMex.Data.LutronTelnetVariable);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            if (String.IsNullOrEmpty(HostName))
            {
                throw new Exception("IP Address cannot be blank.");
            }

            // The flag is cleared so DoWork reports "Event failure" until PrepareWorker's reader
            // is actually running.
            MonitoringEvents = false;

            await ConnectToTelnet(cancellationToken);
        }

        private async Task ConnectToTelnet(CancellationToken cancellationToken)
        {
            bool sendAckForIdent = true;
            // The listener is started before the Telnet socket connects, so any ident query that
            // arrives during the connection gets an answer.
            TcpListener listener = new TcpListener(IPAddress.Any, 113); //Port 113 is the 'ident' service

            try
            {
                listener.Start();
                // Not awaited: the loop answers each incoming connection with a bare CRLF. It ends
                // when the listener is stopped, because the pending accept then throws and the
                // empty catch absorbs it.
                Task.Run(async () =>
                {
                    try
                    {
                        while (sendAckForIdent)
                        {
                            using (System.Net.Sockets.TcpClient nativeClient = await listener.AcceptTcpClientAsync())
                            {
                                // The flag is checked again because it may have been cleared while
                                // this accept was pending.
                                if (sendAckForIdent)
                                {
                                    await nativeClient.GetStream().WriteMessage("\r\n", cancellationToken);
                                }
                            }
                        }
                    }
                    catch { }
                    return;
                }, cancellationToken).Forget();
            }
            catch
            {
                // If the listener cannot start, for example because port 113 is already in use,
                // the ident answering is dropped and login continues without it.
                sendAckForIdent = false;
                try { listener.Stop(); } catch { }
            }

            try
            {
                await Socket.Connect(HostName, Port, cancellationToken);

                //Wait for 'login' prompt
                await Socket.InputStream.ReadUntilContains("login: ", cancellationToken);
            }
            finally
            {
                //stop sending acknowledgment for 'ident' service
                sendAckForIdent = false;
                // This finally block runs on both success and failure, so the listener never
                // outlives the login-prompt wait.
                try { listener.Stop(); } catch { }
            }

            //Send the login
            await Socket.OutputStream.WriteMessage(String.Format("{0}\r\n", Login), cancellationToken);

            // A single read of up to 30 bytes is taken as the whole reply to the login name. After
            // Trim, the reply is compared by prefix only.
            const int responseLength = 30;
            byte[] loginResponseBytes = new byte[responseLength];
            int size = await Socket.InputStream.ReadAsyncFix(loginResponseBytes, 0, loginResponseBytes.Length, cancellationToken);

            string loginResponse = Encoding.UTF8.GetString(loginResponseBytes, 0, size).Trim();

            // There are three outcomes: a "password:" prompt leads to sending the password,
            // "connection established" means the login needs no password, and anything else is an
            // error.
            if (loginResponse.StartsWith("password:"))
            {
                await Socket.OutputStream.WriteMessage(String.Format("{0}\r\n", Password), cancellationToken);

                byte[] passwordResponseBytes = new byte[10];
                size = await Socket.InputStream.ReadAsyncFix(passwordResponseBytes, 0, passwordResponseBytes.Length, cancellationToken);
                string passwordResponse = Encoding.UTF8.GetString(passwordResponseBytes, 0, size).Trim();

                // After a password, a successful login is recognised only by one of the two
                // command prompts at the start of the first 10 bytes read.
                if (!passwordResponse.StartsWith("GNET>") && !passwordResponse.StartsWith("QNET>"))
                {
                    // The hint to try the default credentials is shown only when the configured
                    // pair differs from those defaults.
                    if ((Login != "lutron") || (Password != "integration"))
                    {
                        throw new Exception("Failed to login. Try using the default system credentials. For Login enter 'lutron', for Password enter 'integration'.");
                    }
                    else
                    {
                        throw new Exception("Failed to login. Check credentials.");
                    }
                }
            }
            else if (!loginResponse.StartsWith("connection established"))
            {
                // A repeated "login" prompt means the name was rejected.
                if (loginResponse.StartsWith("login"))
                {
                    throw new Exception("Invalid login '" + Login + "'");
                }
                else
                {
                    throw new Exception("Unexpected response '" + loginResponse + "'");
                }
            }
        }

        /// <summary>
        /// Only the socket is closed; the reader started by MonitorEvents stops when its read fails
        /// or its token is cancelled.
        /// </summary>
        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            Socket.Close();

            return Task.FromResult(0);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            // The wait happens before the checks, so each cycle first sleeps 40 s and then
            // verifies the link.
            await Task.Delay(40000, cancellationToken);

            if (!Socket.IsConnected)
            {
                throw new Exception("Disconnected");
            }

            // MonitorEvents clears this flag when its read loop throws, so a dead reader shows up
            // here as an exception.
            if (!MonitoringEvents)
            {
                throw new Exception("Event failure");
            }

            // Only the first variable with Query set is polled in each cycle; the full sweep
            // happens once, in PrepareWorker.
            LutronTelnetVariable variable = Variables.Cast<LutronTelnetVariable>().Where(x => x.Query).FirstOrDefault();
            if (variable != null)
                await QueryForVariableStatus(variable, cancellationToken);
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);

            // Not awaited: the reader keeps running in the background for as long as the token
            // stays uncancelled.
            MonitorEvents(cancellationToken);

            // A short pause lets the reader start before the status queries go out, so their
            // replies are caught.
            await Task.Delay(200, cancellationToken);

            // The fire-and-forget overload queries every variable in turn and swallows any
            // failure.
            QueryForVariableStatus(cancellationToken);

        }

        private async void MonitorEvents(CancellationToken cancellationToken)
        {
            MonitoringEvents = true;

            try
            {
                // Each ReadMessages result can hold several CRLF-separated lines, so it is split
                // again below.
                while (!cancellationToken.IsCancellationRequested)
                {
                    foreach(string messages in await Socket.InputStream.ReadMessages("\r\n", cancellationToken))
                    {
                        foreach (string lineMessage in messages.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // Prompts and all spaces are removed before parsing. For example,
                            // "GNET> ~OUTPUT,2,1,75.00" becomes "~OUTPUT,2,1,75.00", which splits
                            // into the four fields "~OUTPUT", "2", "1" and "75.00".
                            string message = lineMessage.Replace("GNET>", string.Empty).Replace("QNET>", string.Empty).Replace(" ", string.Empty);
                            string[] components = message.Split(',');

                            // Error lines are checked before the field count, so they are shown as
                            // a toast however short they are. For example, "~ERROR,6" produces the
                            // text "{Name} Error : 6".
                            if (message.StartsWith("~ERROR"))
                            {
                                string toast = $"{Name} Error : {message.Replace("~ERROR", string.Empty).TrimStart(',')}";
                                deviceService.DisplayToast(toast);
                            }
                            else if (components.Length >= 4)
                            {
                                // Lines with any other prefix, or with fewer than four fields, are
                                // ignored.
                                switch (components[0])
                                {
                                    case "~OUTPUT":
                                        // Passing null as the component number makes
                                        // UpdateVariables ignore ComponentNumber when matching.
                                        UpdateVariables("OUTPUT", integrationID: components[1], componentNumber: null, actionNumber: components[2], value: components[3]);
                                        break;
                                    case "~DEVICE":
                                        // A "~DEVICE" report may carry no value field; in that
                                        // case the matching variables receive an empty string.
                                        string value = components.Length >= 5 ? components[4] : string.Empty;
                                        UpdateVariables("DEVICE", integrationID: components[1], componentNumber: components[2], actionNumber: components[3], value: value);
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any read or parse exception ends the loop; the cleared flag is then picked up by
                // DoWork.
                MonitoringEvents = false;
            }
        }

        /// <summary>
        /// The first failure ends the sweep, so later variables go unqueried until DoWork polls
        /// them.
        /// </summary>
        private async void QueryForVariableStatus(CancellationToken cancellationToken)
        {
            try
            {
                foreach (LutronTelnetVariable variable in Variables)
                {
                    await QueryForVariableStatus(variable, cancellationToken);
                }
            }
            catch { }
        }

        /// <summary>
        /// Variables without Query set are skipped entirely. Commands other than OUTPUT or DEVICE
        /// send nothing but still wait the QueryDelay.
        /// </summary>
        private async Task QueryForVariableStatus(LutronTelnetVariable variable, CancellationToken cancellationToken)
        {
            if (variable.Query)
            {
                switch (variable.Command)         // ?OUTPUT, integration ID, action number
                {
                    case "OUTPUT":               
                        {
                            // For example, IntegrationID "2" with ActionNumber "1" sends
                            // "?OUTPUT,2,1".
                            string message = $"?OUTPUT,{variable.IntegrationID},{variable.ActionNumber}\r\n";
                            await Socket.OutputStream.WriteMessage(message, cancellationToken);
                            break;
                        }
                    case "DEVICE":               // ?DEVICE, integration ID, component ID, action number
                        {
                            string message = $"?DEVICE,{variable.IntegrationID},{variable.ComponentNumber},{variable.ActionNumber}\r\n";
                            await Socket.OutputStream.WriteMessage(message, cancellationToken);
                            break;
                        }
                }

                // QueryDelay is in milliseconds and spaces out queries so the controller is not
                // flooded; zero or negative values mean no pause.
                if (QueryDelay > 0)
                {
                    await Task.Delay(QueryDelay, cancellationToken);
                }
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            // #OUTPUT, integration ID, action number, value
            // #DEVICE, integration ID, component number, action number, [value]
            // #SHADEGRP, integration ID, action number, value

            LutronTelnetVariable ltv = (LutronTelnetVariable)variable;
            string message;

            // A non-empty ComponentNumber selects the device form. The value field is appended
            // only when a value is given, so a button press with no value sends, for example,
            // "#DEVICE,5,3,3".
            if (!String.IsNullOrEmpty(ltv.ComponentNumber))  // device
            {
                if (!String.IsNullOrEmpty(value))
                {
                    message = $"#{ltv.Command},{ltv.IntegrationID},{ltv.ComponentNumber},{ltv.ActionNumber},{value}\r\n";
                }
                else
                {
                    message = $"#{ltv.Command},{ltv.IntegrationID},{ltv.ComponentNumber},{ltv.ActionNumber}\r\n";
                }
            }
            else if (!String.IsNullOrEmpty(value))
            {
                // Without a component, the variable's own Command is used. For example, Command
                // "OUTPUT", IntegrationID "2", ActionNumber "1" and value "50" give
                // "#OUTPUT,2,1,50".
                message = $"#{ltv.Command},{ltv.IntegrationID},{ltv.ActionNumber},{value}\r\n";
            }
            else
            {
                message = $"#{ltv.Command},{ltv.IntegrationID},{ltv.ActionNumber}\r\n";
            }

            await Socket.OutputStream.WriteMessage(message, cancellationToken);
        }

        /// <summary>
        /// All matching variables are updated, so duplicates with the same address all receive the
        /// same value. A null componentNumber acts as a wildcard.
        /// </summary>
        private void UpdateVariables(string command, string integrationID, string componentNumber, string actionNumber, string value)
        {
            IEnumerable<LutronTelnetVariable> variables = Variables.Cast<LutronTelnetVariable>()
                .Where(v => v.Command == command && v.IntegrationID == integrationID
                     && (componentNumber == null || v.ComponentNumber == componentNumber) && v.ActionNumber == actionNumber);

            foreach (LutronTelnetVariable v in variables)
            {
                v.SetVariable(value);
            }
        }

        internal override Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, Communication.BaseDeviceSource source, CancellationToken cancellationToken)
        {
            List<Data.Device> devices = new List<Data.Device>();

            DeviceBuilder deviceBuilder = new DeviceBuilder(id: "2");
            deviceBuilder.Name = "Bedroom";
            deviceBuilder.IsSwitch = true;
            deviceBuilder.IsSwitchLevel = true;
            devices.Add(deviceBuilder.Build());

            return Task.FromResult(devices as IEnumerable<Data.Device>);
        }
    }


    /// <summary>
    /// Exposes the stored address fields of one controller variable for use in the query and
    /// command strings.
    /// </summary>
    class LutronTelnetVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.LutronTelnetVariable Data => base.Data as AlveMex.Data.LutronTelnetVariable;
        internal string Command => Data.Command;
        internal string IntegrationID => Data.IntegrationID;
        internal string ComponentNumber => Data.ComponentNumber;
        internal string ActionNumber => Data.ActionNumber;
        internal bool Query => Data.Query;

        public LutronTelnetVariable(AlveMex.Data.LutronTelnetVariable data) : base(data)
        { }

        /// <summary>
        /// Only variables marked Query are asked for their status, so only those are reported as
        /// providing status.
        /// </summary>
        public override bool providesStatus()
        {
            return Query;
        }

    }
}
