/*
 * Base for keyed resources: Key and Name share one field, and only Key is serialized, as a Key
 * attribute in the XAML language namespace.
 */
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AlveMex.Data
{
	public class ResourceBase : BindableBase
	{
		private string key;
		[XmlAttribute("Key", Namespace = "http://schemas.microsoft.com/winfx/2006/xaml")]
		[Browsable(false)]
		public string Key
		{
			get
			{
				return key;
			}
			set
			{
				SetProperty(ref key, value);
			}
		}

		[XmlIgnore]
		public string Name
		{
			get
			{
				return key;
			}
			set
			{
				SetProperty(ref key, value);
			}
		}
	}
}
