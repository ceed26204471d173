/*
 * A named room with an image and a device list: Name is an attribute, Image has no XML attribute
 * so it is written as a child element, and devices go in a Devices wrapper as Device elements.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace AlveMex.Data
{
	public class Room : BindableBase
	{
		private string image;
		public string Image
		{
			get
			{
				return image;
			}
			set
			{
				SetProperty(ref image, value);
			}
		}

		private string name;
		[XmlAttribute]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				SetProperty(ref name, value);
			}
		}

		[XmlArray]
		[XmlArrayItem("Device", typeof(RoomDevice))]
		public ObservableCollection<RoomDevice> Devices { get; set; }
	}
}
