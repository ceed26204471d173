using System;
using AlveMex.Net.Upnp.Data;

namespace AlveMex.Net.Upnp
{
    static class DeviceExtensions
    {
		/// <summary>
		/// Case-insensitive substring match against the manufacturer name, manufacturer URL or
		/// model URL. Null fields are skipped, but a null by throws.
		/// </summary>
		public static bool IsManufacturedBy(this Device rootDevice, string by)
		{
			by = by.ToLower();
			return rootDevice.Manufacturer != null && rootDevice.Manufacturer.ToLower().Contains(by)
				|| rootDevice.ManufacturerUrl != null && rootDevice.ManufacturerUrl.ToLower().Contains(by)
				|| rootDevice.ModelUrl != null && rootDevice.ModelUrl.ToLower().Contains(by);
		}
	}
}
