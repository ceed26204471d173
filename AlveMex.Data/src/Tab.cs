/*
 * A tab element with title, icon and page attributes, its own trigger list and a text IsVisible
 * attribute; TabbedPageControl links the tab to its runtime TabbedPage and is never serialized.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data
{
	public class Tab : ElementBase
	{
		[XmlIgnore]
		public TabbedPage TabbedPageControl { get; set; }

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

		/// <summary>
		/// Written as a Tab.Triggers wrapper that holds any of the four trigger types.
		/// </summary>
		[XmlArray("Tab.Triggers")]
		[XmlArrayItem(typeof(EventTrigger))]
		[XmlArrayItem(typeof(MultiDataTrigger))]
		[XmlArrayItem(typeof(Trigger))]
		[XmlArrayItem(typeof(DataTrigger))]
		public override System.Collections.Generic.List<TriggerBase> Triggers { get; set; }

		/// <summary>
		/// Kept as text rather than bool, and set without change notification.
		/// </summary>
		[XmlAttribute]
		public string IsVisible { get; set; }
	}
}
