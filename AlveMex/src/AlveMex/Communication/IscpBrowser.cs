/*
 * Discovers ISCP devices by broadcasting a UDP query from each host address and raising
 * DeviceFound for each distinct reply. Browse starts a listener and a sender for each address,
 * waits the given number of seconds, then cancels the linked token. That cancellation disposes
 * every UDP client and so ends the listeners.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Connectivity;

namespace AlveMex.Communication
{
	internal class IscpBrowser
	{
		public string Manufacturer { get; }

		public event EventHandler<IscpDeviceFoundArgs> DeviceFound;

		public IscpBrowser(string manufacturer)
		{
			this.Manufacturer = manufacturer;
		}

		public async Task Browse(int timeoutSeconds, CancellationToken cancellationToken)
		{
			using (var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
			{
				var token = cts.Token;
				var address = NetworkInformation.HostAddresses;
				foreach (var item in address)
				{
					this.SearchForDevices(item, token);
				}
				await Task.Delay(TimeSpan.FromSeconds(timeoutSeconds), token);
				cts.Cancel();
			}
		}

		void SearchForDevices(IPAddress adapter, CancellationToken cancellationToken)
		{
			int onkyoPort = 60128;
			// Port 0 lets the system choose a free port, and a null address binds all interfaces.
			var localEndPoint = new IPEndPoint(adapter ?? IPAddress.Any, 0);
			var udpClient = new UdpClient(localEndPoint) { EnableBroadcast = true };

			var listenerReadyTcs = new TaskCompletionSource<bool>();

			// The receive call takes no token, so disposing the client is what stops it.
			cancellationToken.Register(() =>
			{
				try
				{
					udpClient.Dispose();
				}
				catch { }
			});

			Task.Run(async () =>
			{
				try
				{
					listenerReadyTcs.TrySetResult(true);

					var receiversFound = new List<string>();
					var keepReading = false;
					do
					{
						try
						{
							var receive = await udpClient.ReceiveAsync();
							var deviceEndPoint = receive.RemoteEndPoint;
							var data = IscpPacket.Read(receive.Buffer);
							var message = data.Message;
							var args = new IscpDeviceFoundArgs(deviceEndPoint.Address, message);
							// Replies are deduplicated by the args' string form, so one device
							// answering twice raises the event only once per listener.
							if (!receiversFound.Contains(args.ToString()))
							{
								receiversFound.Add(args.ToString());
								this.OnDeviceFound(args);
							}
							// Any exception, including the one caused by disposal, ends the loop.
							keepReading = !cancellationToken.IsCancellationRequested;
						}
						catch (Exception)
						{
							keepReading = false;
						}
					}
					while (keepReading);
				}
				catch (Exception)
				{
				}
			}, cancellationToken);

			Task.Run(async () =>
			{
				try
				{
					await listenerReadyTcs.Task;
					await Task.Delay(50, cancellationToken);
					// A manufacturer equal to PIONEER after ToUpper gets a different query string,
					// and any other or null value gets the default one.
					var packet = new IscpPacket(this.Manufacturer?.ToUpper() == "PIONEER" ? "!pECNQSTN\r" : "!xECNQSTN\r", 1);
					var bytes = packet.GetBytes();
					await udpClient.SendAsync(bytes, bytes.Length, new IPEndPoint(IPAddress.Broadcast, onkyoPort));
				}
				catch (Exception)
				{
				}
			}, cancellationToken);
		}

		protected virtual void OnDeviceFound(IscpDeviceFoundArgs e)
		{
			DeviceFound?.Invoke(this, e);
		}
	}
}
