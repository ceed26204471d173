/*
 * A keyed brush resource whose color is kept as text alongside an opacity; with no initializer, an
 * unset Opacity is 0.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data
{
	public class SolidColorBrush : ResourceBase
	{
		private string color;
		[XmlAttribute]
		public string Color
		{
			get
			{
				return color;
			}
			set
			{
				SetProperty(ref color, value);
			}
		}

		private double opacity;
		[XmlAttribute]
		public double Opacity
		{
			get
			{
				return opacity;
			}
			set
			{
				SetProperty(ref opacity, value);
			}
		}
	}
}
