/*
 * Talks to a HEOS host over a TCP socket on port 1255, writing one command per line and reading
 * CRLF-separated JSON replies. Connect opens the socket, starts the ReadSocket loop and, on first
 * connect only, loads the player list. If connecting fails, it looks for another host through
 * discovery and retries there. Each SendRequest registers a HeosResponse in ResponseListeners, and
 * the read loop completes it when a reply with the same command arrives. Replies carrying a pid
 * also go to the matching HeosPlayer, and DoWork watches ReadTimestamp to send heartbeats and
 * detect a silent link.
 */
using AlveMex.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    class HeosClient : BaseDeviceSource, IUpnpDevice
    {
        /// <summary>
        /// Set after each pass of the read loop and reset to DateTime.MinValue on connect or on a
        /// read failure; DoWork measures silence from it, so MinValue counts as a very long
        /// silence.
        /// </summary>
        DateTime ReadTimestamp;
        StreamSocket Socket;
        /// <summary>
        /// Requests still waiting for a reply. Removal swaps in a new bag, so every write to this
        /// field happens under ResponseListenersLock.
        /// </summary>
        ConcurrentBag<HeosResponse> ResponseListeners;
        readonly object ResponseListenersLock = new object();
        /// <summary>
        /// Keyed by player id. It stays null until the first successful Connect and is kept across
        /// reconnects, so the same HeosPlayer objects keep receiving messages.
        /// </summary>
        Dictionary<String, HeosPlayer> Players;
        new public AlveMex.Data.HeosClient Data => base.Data as AlveMex.Data.HeosClient;
        /// <summary>
        /// Always reads as empty and ignores assignments.
        /// </summary>
        public String UDN { get => String.Empty; set { } }
        public String HostName
        {
            get => this.Data.HostName;
            set => this.Data.HostName = value;
        }
        public String Password
        {
            get => this.Data.Password;
            set => this.Data.Password = value;
        }
        public String Username
        {
            get => this.Data.Username;
            set => this.Data.Username = value;
        }
        
        public HeosClient(AlveMex.Data.HeosClient data) : base(data, new HeosVariableGenerator())
        {
            this.Socket = new StreamSocket();
            this.ResponseListeners = new ConcurrentBag<HeosResponse>();
        }

        public override bool CanMerge(BaseDeviceSource source)
        {
            return true;
        }

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            // The handler stores the entered credentials and signs in at once, so bad credentials
            // surface as a failed sign_in request.
            return new UsernameAndPasswordRequestedEventArgs()
            {
                Title = "HEOS",
                UsernameCodeHandler = SetUsernameAndPassword
            };
        }
        
        private async Task SetUsernameAndPassword(String username, String password, CancellationToken cancellationToken)
        {
            this.Username = username;
            this.Password = password;
            await this.SignIn(cancellationToken);
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new HeosVariable(data as AlveMex.Data.HeosVariable);
        }

        // #Connection

        protected override bool CanConnect
        {
            // A connection is attempted only when the host name is reachable on the network.
            get => AlveMex.Net.Connectivity.NetworkInformation.IsAccessible(this.HostName, false);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            try
            {
                this.ReadTimestamp = DateTime.MinValue;
                await this.Socket.Connect(this.HostName, 1255, cancellationToken);
                // Not awaited, so the read loop runs alongside. It must be running before the
                // SendRequest below, or the get_players reply would never complete its listener.
                this.ReadSocket(cancellationToken);

                // Players are fetched only once, and later reconnects reuse this dictionary. When
                // the reply holds duplicate ids, the first entry is kept.
                if (this.Players == null)
                {
                    JArray players =  (await this.SendRequest("heos://player/get_players", cancellationToken)).Payload as JArray;
                    this.Players = new Dictionary<String, HeosPlayer>();
                    foreach (JObject p in players)
                    {
                        HeosPlayer player = new HeosPlayer(this, p);
                        if (!this.Players.ContainsKey(player.Id))
                        {
                            this.Players.Add(player.Id, player);
                        }
                    }
                }
            }
            catch
            {
                if (!cancellationToken.IsCancellationRequested)
                {
                    // Asks discovery for the first available HEOS host. The client switches,
                    // disconnects and reconnects recursively only when that host differs from the
                    // current one. Otherwise, or after cancellation, the original exception is
                    // rethrown.
                    var newHost = await this.GetAvailableHeos(cancellationToken);
                    if (!String.IsNullOrEmpty(newHost) && newHost != this.HostName)
                    {
                        this.HostName = newHost;
                        await this.Disconnect(cancellationToken);
                        await this.Connect(cancellationToken);
                        return;
                    }
                }
                throw;
            }
        }

        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            this.Socket.Close();
            return Task.FromResult(0);
        }

        public override void Dispose()
        {
            base.Dispose();
            this.Socket?.Close();
        }
        
        // #Worker

        protected async override Task DoWork(CancellationToken cancellationToken)
        {
            // Runs about once per second. After more than 30 seconds without a completed read, a
            // heartbeat is sent without waiting for its reply. Past 40 seconds, an exception ends
            // the worker.
            await Task.Delay(1000, cancellationToken);
            double totalSeconds = DateTime.Now.Subtract(this.ReadTimestamp).TotalSeconds;
            if (totalSeconds > 40)
            {
                throw new Exception("Disconnected");
            }
            else if (totalSeconds > 30)
            {
                // Send heartbeat
                this.SendRequestOnNewThread("heos://system/heart_beat", cancellationToken);
            }

            // Each player advances its own track time on this tick.
            foreach (var player in this.Players)
            {
                player.Value.UpdateTrackTime();
            }
        }

        // #Player

        internal override IEnumerable<IMediaRenderer> GetMediaRenderers()
        {
            return this.GetPlayers();
        }

        internal override IEnumerable<IMediaServer> GetMediaServers()
        {
            return this.GetPlayers();
        }

        public IEnumerable<HeosPlayer> GetPlayers()
        {
            // Null before the first successful Connect.
            return this.Players?.Values;
        }

        // #Events

        protected override void OnConnected(EventArgs e)
        {
            base.OnConnected(e);
            // Players exist only after a connect has loaded them.
            if (this.Players != null)
            {
                foreach (var player in this.Players)
                {
                    player.Value.OnConnected(e);
                }
            }
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);
            // Change events are switched off while each player's volume, mute, play mode, play
            // state and now-playing media are requested one at a time. The read loop routes those
            // replies to the players by pid, and events are switched back on afterwards.
            await this.SendRequest("heos://system/register_for_change_events?enable=off", cancellationToken);
            foreach (var playerId in this.Players.Keys)
            {
                await this.SendRequest("heos://player/get_volume?pid=" + playerId, cancellationToken);
                await this.SendRequest("heos://player/get_mute?pid=" + playerId, cancellationToken);
                await this.SendRequest("heos://player/get_play_mode?pid=" + playerId, cancellationToken);
                await this.SendRequest("heos://player/get_play_state?pid=" + playerId, cancellationToken);
                await this.SendRequest("heos://player/get_now_playing_media?pid=" + playerId, cancellationToken);
            }
            await this.SendRequest("heos://system/register_for_change_events?enable=on", cancellationToken);
        }

        // #Messages

        async void ReadSocket(CancellationToken cancellationToken)
        {
            try
            {
                // Loops until cancelled. Any exception, including a JSON parse error, ends the
                // loop and resets ReadTimestamp, so DoWork's next check exceeds 40 seconds and
                // reports a disconnect.
                while (!cancellationToken.IsCancellationRequested)
                {
                    String[] messages = await Socket.InputStream.ReadMessages("\r\n", cancellationToken);
                    if (messages != null)
                    {
                        foreach(var message in messages)
                        {
                            if (!String.IsNullOrWhiteSpace(message))
                            {
                                JObject data = JObject.Parse(message);
                                var heos = data?["heos"];
                                if (heos != null)
                                {
                                    String command = (String)heos["command"];
                                    String result = (String)heos["result"];
                                    String responseMessage = (String)heos["message"];
                                    JToken payload = data["payload"];

                                    // The heos.message field is parsed as a query string such as
                                    // "pid=5&eid=2", and a pid in it selects the player that
                                    // receives the message.
                                    var messageData = !String.IsNullOrEmpty(responseMessage) ? HttpUtility.ParseQueryString(responseMessage) : null;
                                    var playerId = messageData != null && messageData.ContainsKey("pid") ? messageData["pid"] : null;

                                    HeosPlayer player;
                                    if (!String.IsNullOrEmpty(playerId) && this.Players != null && this.Players.TryGetValue(playerId, out player))
                                    {
                                        player.OnMessageReceived(command, messageData, payload, cancellationToken);
                                    }

                                    if (this.ResponseListeners.Count > 0)
                                    {
                                        // Interim "command under process" replies are skipped, so
                                        // listeners complete only on the final reply. Every
                                        // pending listener with the same command receives that
                                        // same reply.
                                        if (responseMessage == null || !responseMessage.StartsWith("command under process"))
                                        {
                                            foreach (var response in this.ResponseListeners.Where(x => x.Command == command))
                                            {
                                                response.SetResult(result, responseMessage, payload);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    this.ReadTimestamp = DateTime.Now;
                }
            }
            catch
            {
                this.ReadTimestamp = DateTime.MinValue;
            }
        }

        async Task<String> GetAvailableHeos(CancellationToken cancellationToken)
        {
            // Takes the first source the HEOS discovery service reports, and returns null when
            // there is none.
            var source = (await (DiscoveryServices.Get(typeof(AlveMex.Data.HeosClient)) as HeosDiscoveryService).GetAvailableSources(cancellationToken)).FirstOrDefault();
            return (source as AlveMex.Data.HeosClient)?.HostName;
        }

        public async Task<HeosResponse> SendRequest(String uri, int timeout, bool signInOnAuthorizationError, CancellationToken cancellationToken)
        {
            try
            {
                return await this.SendRequest(uri, timeout, cancellationToken);
            }
            catch (HeosException ex)
            {
                // When the error id is "8" and signInOnAuthorizationError is set, the stored
                // credentials are tried first. If that fails, Authorize is called, and a false
                // result ends the call with HiddenException. The request is then retried once
                // without this handling.
                if (ex.ErrorId == "8" && signInOnAuthorizationError)
                {
                    bool signedIn = false;
                    if (!String.IsNullOrEmpty(this.Username) && !String.IsNullOrEmpty(this.Password))
                    {
                        try
                        {
                            await this.SignIn(cancellationToken);
                            signedIn = true;
                        }
                        catch
                        {
                        }
                    }

                    if (!signedIn)
                    {
                        if (!await this.Authorize())
                        {
                            throw new AlveMex.Exceptions.HiddenException();
                        }
                    }

                    return await this.SendRequest(uri, timeout, cancellationToken);
                }
                throw;
            }
        }

        internal Task<HeosResponse> SendRequest(String uri, CancellationToken cancellationToken)
        {
            // Uses a timeout of 5000, passed through to TimeoutAfter.
            return this.SendRequest(uri, 5000, cancellationToken);
        }

        internal async Task<HeosResponse> SendRequest(String uri, int timeout, CancellationToken cancellationToken)
        {
            // The listener is registered before the command is written, so a quick reply cannot
            // arrive with nothing to match.
            HeosResponse listener = new HeosResponse(uri);
            lock (this.ResponseListenersLock)
            {
                this.ResponseListeners.Add(listener);
            }
            try
            {
                await this.Socket.OutputStream.WriteMessage(uri + "\n", cancellationToken);
                // Waits for the read loop to complete the listener. A failed result's message is
                // parsed as a query string: when it has eid and text, they go into a
                // HeosException, otherwise the id is "-1" with the raw message.
                await listener.Task.TimeoutAfter(timeout, cancellationToken);
                if (listener.Success)
                {
                    return listener;
                }
                var parameters = HttpUtility.ParseQueryString(listener.Message);
                if (parameters.ContainsKey("eid") && parameters.ContainsKey("text"))
                {
                    throw new HeosException(parameters["eid"], parameters["text"]);
                }
                throw new HeosException("-1", listener.Message);
            }
            finally
            {
                // The bag is rebuilt without this listener, since TryTake would remove an arbitrary item.
                lock (this.ResponseListenersLock)
                {
                    this.ResponseListeners = new ConcurrentBag<HeosResponse>(this.ResponseListeners.Where(x => !ReferenceEquals(x, listener)));
                }
            }
        }

        public async void SendRequestOnNewThread(String uri, CancellationToken cancellationToken)
        {
            try
            {
                // Writes the command on a pool thread without registering a listener, so its reply
                // completes nothing, and write errors are swallowed.
                await Task.Run(() =>
                {
                    return this.Socket.OutputStream.WriteMessage(uri + "\n", cancellationToken);
                });
            }
            catch
            {
            }
        }

        public async Task SignIn(CancellationToken cancellationToken)
        {
            // The password is URL-encoded before it goes into the query.
            await this.SendRequest("heos://system/sign_in?un=" + Username + "&pw=" + WebUtility.UrlEncode(this.Password), cancellationToken);
        }

        #region Get and Set Values

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            HeosPlayer player = null;
            var heosVariable = (HeosVariable)variable;
            // The variable's Identifier is the player id. An empty or unknown id throws
            // InvalidOperationException.
            var id = heosVariable.Identifier;
            if (!String.IsNullOrEmpty(id) && this.Players != null && this.Players.TryGetValue(id, out player))
            {
                await player.SetAttribute(heosVariable.Attribute, value, cancellationToken);
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        #endregion

        #region Auto Gen

        internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var devices = new List<Device>();
            // One device per player, keyed by player id and named after its room, with every media
            // capability flag set.
            foreach (var player in (source as HeosClient).GetPlayers())
            {
                var device = new AlveMex.AutoGen.Objects.DeviceBuilder(player.Id);
                device.Name = player.Room;
                device.IsMediaPlaybackQueue = true;
                device.IsMediaBrowser = true;
                device.IsAudioTrackData = true;
                device.IsMediaPlaybackTime = true;
                device.IsAudioVolume = true;
                device.IsAudioMute = true;
                device.IsMediaControl = true;
                device.IsMediaPlayback = true;
                device.IsMediaPlaybackRepeat = true;
                device.IsMediaPlaybackShuffle = true;
                device.TODO_LikeButton = true;
                devices.Add(device.Build());
            }

            return Task.FromResult((IEnumerable<Device>)devices);
        }

        #endregion
    }
}
