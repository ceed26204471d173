using System;
using System.Linq;
using Xamarin.Essentials;
using System.Net;
using AlveMex.Communication;
using AlveMex.Objects;
using System.Threading.Tasks;

namespace AlveMex.Net.Connectivity
{
	// URI is an Internet resource name, while a URL is a specific kind of URI that provides the location of a network resource
	static class NetworkInformation
	{
		/// <summary>
		/// Holds only IPv4 addresses. It stays null until RefreshHostAddressList has completed.
		/// </summary>
		internal static IPAddress[] HostAddresses { get; private set; }

		internal static bool IsNetworkAvailable => TryGetNetworkAccess() != NetworkAccess.None;
		internal static bool IsInternetAvailable
        {
			get
            {
				var connectionStatus = TryGetNetworkAccess();
				return connectionStatus == NetworkAccess.Internet || connectionStatus == NetworkAccess.ConstrainedInternet;
			}
        }

		/// <summary>
		/// A failure is shown as a toast and treated as Unknown. Unknown counts as available,
		/// because only None is unavailable.
		/// </summary>
		private static NetworkAccess TryGetNetworkAccess()
        {
            try
            {
				return Xamarin.Essentials.Connectivity.NetworkAccess;
            }
            catch(Exception ex)
            {
				DeviceService.Current.DisplayToast(ex.Message);
				return NetworkAccess.Unknown;
			}
		}

		internal static bool IsAccessible(Uri uri, bool checkSubnet = false) => uri != null ? IsAccessible(uri.Host, checkSubnet) : false;
		/// <summary>
		/// A host name, a non-IPv4 address or a public address only needs some network. A private
		/// IPv4 host also needs a local address that is private or, when checkSubnet is set, in the
		/// same classful subnet.
		/// </summary>
		internal static bool IsAccessible(string host, bool checkSubnet = false)
        {
			if (IPAddress.TryParse(host, out IPAddress ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && ip.IsPrivate())
            {
				foreach (var address in HostAddresses)
				{
					if (checkSubnet)
                    {
						//If same subnet
						if (ip.IsInSameSubnet(address, address.GetSubnetMask())) 
							return IsNetworkAvailable;
					}
					else
                    {
						//If on locak subnet
						if (address.IsPrivate())
							return IsNetworkAvailable;
					}
				}

				return false;
			}

			return IsNetworkAvailable;
		}

		internal static bool IsPrivateIPv4(string host)
		{
			if (!string.IsNullOrEmpty(host) && IPAddress.TryParse(host, out IPAddress ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && ip.IsPrivate())
            {
				return true;
            }
			return false;
		}

		internal static async Task RefreshHostAddressList()
		{
			HostAddresses = (await DeviceService.Current.AppManager.GetLocalIPAddressesAsync()).Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToArray();
		}
	}
}
