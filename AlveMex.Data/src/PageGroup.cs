/*
 * A bindable, XML-serialized group of page links with a name, an optional title, a hidden flag and
 * image fields; Title falls back to Name when no title is stored.
 */
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace AlveMex.Data
{
	public class PageGroup : BindableBase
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

		private string title;
		[XmlAttribute]
		public string Title
		{
			get
			{
				// A null title reads as the name: Name "Lights" with no Title gives Title
				// "Lights".
				return title == null ? name : title;
			}
			set
			{
				SetProperty(ref title, value);
			}
		}

		private bool hidden;
		[XmlAttribute]
		public bool Hidden
		{
			get
			{
				return hidden;
			}
			set
			{
				SetProperty(ref hidden, value);
			}
		}

		private string imageName;
		[XmlAttribute]
		public string ImageName
		{
			get
			{
				return imageName;
			}
			set
			{
				SetProperty(ref imageName, value);
			}
		}

		private string imageGlyph;
		[XmlAttribute]
		[Browsable(false)]
		public string ImageGlyph
		{
			get
			{
				return imageGlyph;
			}
			set
			{
				SetProperty(ref imageGlyph, value);
			}
		}

		[XmlElement("PageLink", typeof(PageLink))]
		public ObservableCollection<PageLink> Pages { get; set; }

		/// <summary>
		/// Used by XmlSerializer; Pages stays null unless PageLink elements are read or it is
		/// assigned.
		/// </summary>
		public PageGroup()
		{
		}

		/// <summary>
		/// Stores the name as the title when none is given, so Title is then serialized explicitly
		/// rather than left to the getter's fallback.
		/// </summary>
		public PageGroup(string name, string title = null)
		{
			if (title == null)
			{
				title = name;
			}
			Name = name;
			Title = title;
			Pages = new ObservableCollection<PageLink>();
		}
	}
}
