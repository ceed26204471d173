/*
 * Describes an app bar button for XML serialization: Text and Icon raise change notifications
 * through SetProperty, while Clicked is a plain attribute that raises none.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace AlveMex.Data
{
	public class AppBarButton : ElementBase
	{
		private string text;
		[XmlAttribute]
		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				SetProperty(ref text, value);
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

		[XmlAttribute]
		public string Clicked { get; set; }

		/// <summary>
		/// Written as an AppBarButton.Triggers wrapper element, and each item's element name comes
		/// from which of the four trigger types it is.
		/// </summary>
		[XmlArray("AppBarButton.Triggers")]
		[XmlArrayItem(typeof(EventTrigger))]
		[XmlArrayItem(typeof(MultiDataTrigger))]
		[XmlArrayItem(typeof(Trigger))]
		[XmlArrayItem(typeof(DataTrigger))]
		public override List<TriggerBase> Triggers { get; set; }
	}
}
