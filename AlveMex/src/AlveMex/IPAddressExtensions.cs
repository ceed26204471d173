using System;
using System.Net;

namespace AlveMex
{
	static class IPAddressExtensions
	{
		private static readonly IPAddress ClassASubnetMask = IPAddress.Parse("255.0.0.0");
		private static readonly IPAddress ClassBSubnetMask = IPAddress.Parse("255.255.0.0");
		private static readonly IPAddress ClassCSubnetMask = IPAddress.Parse("255.255.255.0");
		private static readonly IPAddress DefaultSubnetMask = IPAddress.Parse("0.0.0.0");


		/// <summary>
		/// Picks a classful mask from the first octet: 0–127 gives /8, 128–191 gives /16 and
		/// 192–223 gives /24. Anything else gets all zeros, which puts every address in one
		/// network.
		/// </summary>
		public static IPAddress GetSubnetMask(this IPAddress address)
		{
			uint firstOctetValue = address.GetAddressBytes()[0];
			if (firstOctetValue >= 0 && firstOctetValue <= 127)
				return ClassASubnetMask;

			if (firstOctetValue >= 128 && firstOctetValue <= 191)
				return ClassBSubnetMask;

			if (firstOctetValue >= 192 && firstOctetValue <= 223)
				return ClassCSubnetMask;

			return DefaultSubnetMask;
		}

		/// <summary>
		/// Checks 10.x.x.x, 172.16–172.31 and 192.168.x.x. Only the first two bytes are examined.
		/// </summary>
		public static bool IsPrivate(this IPAddress toTest)
		{
			var bytes = toTest.GetAddressBytes();
			switch (bytes[0])
			{
				case 10:
					return true;
				case 172:
					return bytes[1] < 32 && bytes[1] >= 16;
				case 192:
					return bytes[1] == 168;
				default:
					return false;
			}
		}

		///<summary>Gets the broadcast address.</summary>
		///<param name="address">The address.</param>
		///<param name="subnetMask">The subnet mask.</param>
		///<returns>The broadcast address for the subnet</returns>
		public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
		{
			var ipAdressBytes = address.GetAddressBytes();
			var subnetMaskBytes = subnetMask.GetAddressBytes();

			// The address and the mask must be the same family, either 4 or 16 bytes.
			if (ipAdressBytes.Length != subnetMaskBytes.Length)
				throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

			var broadcastAddress = new byte[ipAdressBytes.Length];
			for (var i = 0; i < broadcastAddress.Length; i++)
			{
				broadcastAddress[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
			}
			return new IPAddress(broadcastAddress);
		}


		///<summary>Gets the network address.</summary>
		///<param name="address">The address.</param>
		///<param name="subnetMask">The subnet mask.</param>
		///<returns>The network address for the subnet.</returns>
		public static IPAddress GetNetworkAddress(this IPAddress address, IPAddress subnetMask)
		{
			var ipAdressBytes = address.GetAddressBytes();
			var subnetMaskBytes = subnetMask.GetAddressBytes();

			if (ipAdressBytes.Length != subnetMaskBytes.Length)
				throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

			var broadcastAddress = new byte[ipAdressBytes.Length];
			for (var i = 0; i < broadcastAddress.Length; i++)
			{
				broadcastAddress[i] = (byte)(ipAdressBytes[i] & (subnetMaskBytes[i]));
			}
			return new IPAddress(broadcastAddress);
		}

		///<summary>Determines if an IP address is in the same subnet as this one.</summary>
		///<param name="address2">The other IP address.</param>
		///<param name="address">The IP address.</param>
		///<param name="subnetMask">The subnet mask.</param>
		///<returns>
		///	<c>true</c> if same subnet; otherwise, <c>false</c>.
		///</returns>
		public static bool IsInSameSubnet(this IPAddress address2, IPAddress address, IPAddress subnetMask)
		{
			// Both sides use the same mask. Equal network addresses mean the same subnet.
			var network1 = address.GetNetworkAddress(subnetMask);
			var network2 = address2.GetNetworkAddress(subnetMask);

			return network1.Equals(network2);
		}
	}
}
