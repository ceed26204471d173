/*
 * Parses an XML string into a read-only, in-memory XPathDocument and returns a navigator over it.
 */
namespace AlveMex.Communication
{
    using System.IO;
    using System.Xml;
    using System.Xml.XPath;

    internal static class XPathFactory
    {
        public static XPathNavigator Create(string xml)
        {
            using (var sr = new StringReader(xml))
            using (var reader = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
            {
                return new XPathDocument(reader).CreateNavigator();
            }
        }
    }
}
