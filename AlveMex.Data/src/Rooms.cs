/*
 * Holds the room configuration in the static Current, either as an empty default or read from an
 * XML stream or a given instance; room groups are written as RoomGroup elements.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.ObjectModel;

namespace AlveMex.Data
{
	[XmlRoot(ElementName = "Rooms")]
	public class Rooms
	{
		public const string FileName = "Rooms.xml";

		public static Rooms Current { get; private set; }

		public static void LoadDefault()
		{
			Current = new Rooms();
			Current.Groups = new ObservableCollection<RoomGroup>();
		}

		/// <summary>
		/// A failed parse throws before Current is assigned, leaving the earlier value in place.
		/// </summary>
		public static void Load(Stream stream)
		{
			var deserializer = new XmlSerializer(typeof(Rooms));

			var value = (Rooms)deserializer.Deserialize(stream);

			Current = value;
		}

		public static void Load(Rooms value)
		{
			Current = value;
		}

		[XmlElement("RoomGroup")]
		public ObservableCollection<RoomGroup> Groups = new ObservableCollection<RoomGroup>();

		public void ClearVariables()
		{
		}
	}
}
