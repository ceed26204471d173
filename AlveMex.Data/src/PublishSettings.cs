/*
 * Publish target options saved as child elements of the project's PublishSettings element: a
 * location plus the Wpd device ID, name and path.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data
{
	public class PublishSettings
	{
		[XmlElement]
		public PublishLocation Location { get; set; }

		[XmlElement]
		public string WpdDeviceID { get; set; }

		[XmlElement]
		public string WpdDeviceName { get; set; }

		[XmlElement]
		public string WpdPath { get; set; }
	}
}
