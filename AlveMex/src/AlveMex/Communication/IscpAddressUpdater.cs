/*
 * Runs one shared ISCP network search at a time and updates configured IscpClient sources whose
 * identifier is announced at a new host or port. Run, under RunLock, starts a search only when
 * none is in flight. Other callers get the same task, whatever manufacturer they pass. That task
 * completes after the three-second browse, or faults with its exception.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Threading;

namespace AlveMex.Communication
{
	internal static class IscpAddressUpdater
	{
		private static readonly object DeviceFoundLock = new object();
		private static readonly object RunLock = new object();

		/// <summary>
		/// Set only while a search runs, and cleared afterwards so the next Run starts a new one.
		/// </summary>
		private static TaskCompletionSource<bool> RunCompletionSource = null;

		private static async void Search(string manufacturer, CancellationToken cancellationToken)
		{
			try
			{
				var browser = new IscpBrowser(manufacturer);
				browser.DeviceFound += (s, announcement) =>
				{
					try
					{
						lock (DeviceFoundLock)
						{
							// Only clients whose address changed are updated, and the
							// settings-changed event fires once per announcement.
							var possibleClients = DeviceService.Current.GetSources<IscpClient>().Where(x => x.Identifier == announcement.Identifier && (x.HostName != announcement.Host || x.Port != announcement.Port));
							if (possibleClients.Any())
							{
								foreach (var item in possibleClients)
								{
									item.HostName = announcement.Host;
									item.Port = announcement.Port;
								}
								DeviceService.Current.OnDeviceSettingsChanged(EventArgs.Empty);
							}
						}
					}
					catch { }
				};
				await browser.Browse(3, cancellationToken);
				RunCompletionSource?.TrySetResult(true);
				RunCompletionSource = null;
			}
			catch (Exception ex)
			{
				RunCompletionSource?.TrySetException(ex);
				RunCompletionSource = null;
			}
		}

		public static Task Run(string manufacturer, CancellationToken cancellationToken)
		{
			lock (RunLock)
			{
				var completionSource = RunCompletionSource;
				if (completionSource == null)
				{
					completionSource = new TaskCompletionSource<bool>();
					RunCompletionSource = completionSource;
					Search(manufacturer, cancellationToken);
				}
				return completionSource.Task;
			}
		}
	}
}
