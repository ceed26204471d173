using System.Xml.Linq;
using Jint.Native.Json;
using Newtonsoft.Json;

namespace AlveMex.Communication
{
    /// <summary>
    /// Turns an XML element into a script object: child elements become properties (repeated ones
    /// arrays), attributes "@name" and mixed text "#text", the mapping Newtonsoft uses for XML.
    /// </summary>
    internal static class XmlToDynamic
    {
        public static object Convert(XElement element)
        {
            return new JsonParser(JSDefaultEngine.Engine).Parse(JsonConvert.SerializeXNode(element, Formatting.None, true));
        }
    }
}
