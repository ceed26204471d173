/*
 * A bindable navigation entry whose title, icon and page are saved as XML attributes, with each
 * setter going through SetProperty for change notification.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data
{
	public class NavigationItem : BindableBase
	{
		private string title;
		[XmlAttribute]
		public string Title
		{
			get
			{
				return title;
			}
			set
			{
				SetProperty(ref title, value);
			}
		}

		private string icon;
		[XmlAttribute]
		public string Icon
		{
			get
			{
				return icon;
			}
			set
			{
				SetProperty(ref icon, value);
			}
		}

		private string page;
		[XmlAttribute]
		public string Page
		{
			get
			{
				return page;
			}
			set
			{
				SetProperty(ref page, value);
			}
		}
	}
}
