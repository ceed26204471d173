/*
 * Models the page tree: PageReferences.Current holds a top-level list of PageReference and
 * PageFolder entries, and folders nest further pages and folders. GetCompareString gives each
 * entry a sort key that puts folders ahead of pages.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.ObjectModel;

namespace AlveMex.Data
{
	public abstract class PageReferenceBase
	{
		public abstract string GetCompareString();
	}

	public class PageFolder : PageReferenceBase
	{
		[XmlAttribute]
		public string Name { get; set; }

		/// <summary>
		/// Inside a folder, children are written as Page and Folder elements, while the top-level
		/// list gives no explicit element names.
		/// </summary>
		[XmlElement("Page", typeof(PageReference))]
		[XmlElement("Folder", typeof(PageFolder))]
		public ObservableCollection<PageReferenceBase> Pages { get; set; }

		/// <summary>
		/// The 1 prefix keeps folders first: folder "Zeta" gives "1-Zeta", which sorts before page
		/// "Alpha" as "2-Alpha", and a null name gives "1-".
		/// </summary>
		public override string GetCompareString()
		{
			var name = Name != null ? Name : string.Empty;
			return "1-" + name;
		}
	}

	public class PageReference : PageReferenceBase
	{
		[XmlAttribute]
		public string FileName { get; set; }

		public override string GetCompareString()
		{
			var name = FileName != null ? FileName : string.Empty;
			return "2-" + name;
		}
	}

	[XmlRoot(ElementName = "Pages")]
	public class PageReferences
	{
		public const string FileName = "Pages.xml";

		public static PageReferences Current { get; private set; }

		public static void Reset()
		{
			Current = null;
		}

		[XmlElement(typeof(PageReference))]
		[XmlElement(typeof(PageFolder))]
		public ObservableCollection<PageReferenceBase> References = new ObservableCollection<PageReferenceBase>();

		public static void LoadDefault()
		{
			Current = new PageReferences();
			Current.References = new ObservableCollection<PageReferenceBase>();
		}

		/// <summary>
		/// As with the other loaders, Current changes only if Deserialize succeeds.
		/// </summary>
		public static void Load(Stream stream)
		{
			var deserializer = new XmlSerializer(typeof(PageReferences));

			var value = (PageReferences)deserializer.Deserialize(stream);

			Current = value;
		}

		public static void Load(PageReferences value)
		{
			Current = value;
		}
	}
}
