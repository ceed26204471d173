/*
 * Plain data holder for one device found by discovery: its types, addresses, model and name, plus
 * a settable URL and URN.
 */
using System.Collections.Generic;

namespace Onvif.Models
{
	internal class DiscoveryDevice
	{
		public IEnumerable<string> Types { get; internal set; }

		public IEnumerable<string> XAdresses { get; internal set; }

		public string Model { get; internal set; }

		public string Name { get; internal set; }

		public string Address { get; internal set; }

		public string Url { get; set; }

		public string Urn { get; set; }
	}
}
