/*
 * Helpers for LINQ to XML and XPath: render a name with its element's namespace prefix, find a
 * child ignoring namespaces, and evaluate XPath to a string whatever the result type.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;


static class XmlExtensions
{
    public static string ToQualifiedName(this XName name, XElement element)
    {
        // For {urn:x}item where the element maps urn:x to "x", the result is "x:item".
        return name.Namespace == XNamespace.None ? name.LocalName : element.GetPrefixOfNamespace(name.Namespace) + ':' + name.LocalName;
    }
	
	
    /// <summary>
    /// Matches only the local name, so any namespace fits; returns null when no child matches.
    /// </summary>
    public static XElement ElementByLocalName(this XContainer element, string name)
        => element.Elements().Where(i=>i.Name.LocalName==name).FirstOrDefault();


    public static string SelectValue(this XPathNavigator navigator, string xpath)
    {
        bool innerOnly = false;
        // "a/b/text()" becomes "a/b" (seven characters removed), selecting the element so its
        // InnerXml can be returned instead.
        if (xpath.EndsWith("/text()"))
        {
            innerOnly = true;
            xpath = xpath.Remove(xpath.Length - 7);
        }
        var expression = navigator.Compile(xpath);
        switch (expression.ReturnType)
        {
            case XPathResultType.Boolean:
                // Lower-casing turns .NET's "True"/"False" into XPath-style "true"/"false".
                return navigator.Evaluate(expression)?.ToString().ToLower();
            case XPathResultType.Number:
                return navigator.Evaluate(expression)?.ToString();
            case XPathResultType.String:
                return navigator.Evaluate(expression) as string;
            default:
                var node = navigator.SelectSingleNode(expression);
                if (node == null)
                    return null;
                // Attributes return their plain value rather than XML markup.
                if (node.NodeType == XPathNodeType.Attribute && node.Value != null)
                    return node.Value;
                return innerOnly ? node.InnerXml : node.OuterXml;
        }
    }
}
