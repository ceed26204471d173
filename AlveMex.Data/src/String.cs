/*
 * A keyed text resource whose value is the element's text content.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data
{
	/// <summary>
	/// Inside AlveMex.Data this class hides System.String, which is why the code here uses the
	/// string keyword.
	/// </summary>
	public class String : ResourceBase
	{
		private string stringValue;
		[XmlText]
		public string Value
		{
			get
			{
				return stringValue;
			}
			set
			{
				SetProperty(ref stringValue, value);
			}
		}
	}
}
