/*
 * A named group of rooms, each written as a sibling Room element with no wrapper element.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace AlveMex.Data
{
	public class RoomGroup : BindableBase
	{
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

		[XmlElement("Room", typeof(Room))]
		public ObservableCollection<Room> Rooms { get; set; }
	}
}
