using Jint;
using System;
using System.Xml.Linq;
using System.Net.Http;
using Jint.Native;
using Jint.Runtime;
using Newtonsoft.Json;
using Jint.Native.Object;

namespace AlveMex.Communication
{

/// <summary>
/// XML functions available to scripts.
/// </summary>
internal sealed class JSXml
{
	/// <summary>
	/// Parses XML string.
	/// </summary>
	public object parse (string xml)
	{
		// Any parse failure is rethrown as a script exception whose object carries only a
		// "message" property, so scripts can catch it like a native error.
		try {
			XElement root = XDocument.Parse (xml).Root;
			return (XmlToDynamic.Convert (root));
		} catch (Exception ex) {
			// The error object must be extensible, or Put would not add the "message" property.
			ObjectInstance err = new ObjectInstance (JSDefaultEngine.Engine) { Extensible = true };
			err.Put ("message", ex.Message, false);
			throw new JavaScriptException ((JsValue)err);
		}
	}
}
}
