/*
 * A device reference inside a room, saved only as the element's text content.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data
{
	public class RoomDevice : BindableBase
	{
		private string deviceName;
		[XmlText]
		public string DeviceName
		{
			get
			{
				return deviceName;
			}
			set
			{
				SetProperty(ref deviceName, value);
			}
		}
	}
}
