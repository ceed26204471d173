/*
 * Makes an XmlWriter over a string declare utf-8 instead of utf-16, with no byte order mark.
 */
using System.IO;
using System.Text;

public sealed class Utf8StringWriter : StringWriter
{
    readonly static UTF8Encoding utf8NoBomEncoding = new UTF8Encoding(false);

    public override Encoding Encoding
    {
        get
        {
            return utf8NoBomEncoding;
        }
    }
}
