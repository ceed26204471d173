/*
 * Holds the loaded group configuration in the static Current, filled from an XML stream, from a
 * given instance or as an empty default, and offers name lookups across every collection's groups.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace AlveMex.Data
{
	[XmlRoot(ElementName = "Groups")]
	public class Groups
	{
		public const string FileName = "Groups.xml";

		public static Groups Current { get; private set; }

		public static void Reset()
		{
			Current = null;
		}

		public static void LoadDefault()
		{
			Current = new Groups();
			Current.Collections = new ExtendedObservableCollection<GroupCollection>();
		}

		/// <summary>
		/// Current is assigned only after Deserialize returns, so a stream that fails to parse
		/// throws and leaves the previous Current in place.
		/// </summary>
		public static void Load(Stream stream)
		{
			var deserializer = new XmlSerializer(typeof(Groups));

			var value = (Groups)deserializer.Deserialize(stream);

			Current = value;
		}

		public static void Load(Groups value)
		{
			Current = value;
		}

		[XmlElement("GroupCollection")]
		public ExtendedObservableCollection<GroupCollection> Collections = new ExtendedObservableCollection<GroupCollection>();

		public void ClearVariables()
		{
		}

		/// <summary>
		/// A linear search in collection order: with duplicate names the first match wins, and the
		/// comparison is ordinal and case-sensitive. It assumes Current and each collection's
		/// Groups are set.
		/// </summary>
		public static Group GetGroup(string name)
		{
			foreach (var collection in Current.Collections)
			{
				foreach (var group in collection.Groups)
				{
					if (group.Name == name)
					{
						return group;
					}
				}
			}
			return null;
		}

		public static bool TryFindGroup(string name, out Group group, out GroupCollection collection)
		{
			// Returns false with both outputs null when nothing is loaded or no group matches.
			if (Current?.Collections != null)
			{
				foreach (var eachCollection in Current.Collections)
				{
					if (eachCollection != null)
					{
						foreach (var eachGroup in eachCollection?.Groups)
						{
							if (eachGroup.Name == name)
							{
								group = eachGroup;
								collection = eachCollection;
								return true;
							}
						}
					}
				}
			}
			group = null;
			collection = null;
			return false;
		}
	}
}
