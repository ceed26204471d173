using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Design
{
	static class ObjectExtensions
	{
		/// <summary>
		/// StringWriter reports UTF-16 by default. Overriding Encoding makes the XmlWriter treat
		/// the output as UTF-8 without a BOM.
		/// </summary>
		internal class Utf8StringWriter : StringWriter
        {
			private static readonly UTF8Encoding UTF8Encoding = new UTF8Encoding(false);

			public override Encoding Encoding
            {
                get { return UTF8Encoding; }
            }
		}

		private static class SerializerCache<T>
		{
			internal static readonly XmlSerializer Instance = new XmlSerializer(typeof(T), new Type[] { typeof(T) });
		}

		/// <summary>
		/// Serializes o as T, so o must be assignable to T. The output has no XML declaration and
		/// no indentation.
		/// </summary>
		public static string SerializeToString<T>(this object o)
		{
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			// An empty prefix and namespace suppress the xsi and xsd namespace attributes on the
			// root element.
			ns.Add("", "");
			XmlSerializer xmlSerializer = SerializerCache<T>.Instance;

			var xmlWriterSettings = new XmlWriterSettings
			{
				Encoding = new UTF8Encoding(false),
				Indent = false,
				OmitXmlDeclaration = true,
				NewLineOnAttributes = false
			};

			string result;
			using (var stringWriter = new Utf8StringWriter())
			{
				using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
				{
					xmlSerializer.Serialize(xmlWriter, o, ns);
				}
				// Read only after the XmlWriter is disposed, so its buffered output has been
				// flushed.
				result = stringWriter.ToString();
			}

			return result;
		}
	}
}
