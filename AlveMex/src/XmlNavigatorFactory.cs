/*
 * Parses an XML string fully into an XPathDocument, so the returned navigator remains usable after
 * the reader is disposed.
 */
using System.Xml.XPath;

static class XmlNavigatorFactory
{
    public static XPathNavigator CreateNavigatorFromXml(string xml)
    {
        using (var reader = new System.IO.StringReader(xml))
        {
            var nav = new System.Xml.XPath.XPathDocument(reader);
            return nav.CreateNavigator();
        }
    }
}
