/*
 * Converts objects to and from XML, either as strings, as files on disk, or from text on the
 * clipboard. File saves go through a temporary file that is then swapped in, and both
 * writer-settings factories produce indented UTF-8 without a byte-order mark. Clipboard text is
 * read in two ways: as a known ClipboardData object, or by reading the root element name first and
 * using it to pick a type from the assembly and namespace of BaseDeviceSource. Both clipboard
 * readers return null when anything fails.
 */
using AlveMex.Data;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Designer
{
    public static class SerializationHelper
    {
        /// <summary>
        /// The serializer is built for the runtime type of o, not its declared type. Because
        /// StringWriter reports UTF-16, the XML declaration in the returned string names utf-16.
        /// </summary>
        public static string Serialize(object o)
        {
            string xml;
            var type = o.GetType();

            var serializer = new XmlSerializer(type);

            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, o);
                xml = writer.ToString();
            }

            return xml;
        }

        /// <summary>
        /// The serializer is built for T, not for the runtime type of o, so o must be a T that the
        /// serializer can write.
        /// </summary>
        public static void Serialize<T>(object o, string directory, string fileName)
        {
            var path = Path.Combine(directory, fileName);

            var serializer = new XmlSerializer(typeof(T));

            // The project is written to a temporary file first and only then moved over the
            // existing file, so a failed write leaves the old project file intact.
            var tempPath = path + ".tmp";
            using (var fileStream = new FileStream(tempPath, FileMode.Create))
            using (var xmlWriter = XmlWriter.Create(fileStream, CreateXmlWriterSettings()))
            {
                serializer.Serialize(xmlWriter, o);
            }

            // File.Replace needs an existing destination, so the first save of a new path uses
            // File.Move instead.
            if (File.Exists(path))
                File.Replace(tempPath, path, null);
            else
                File.Move(tempPath, path);
        }

        /// <summary>
        /// Extension method on an existing serializer; the serializer must be built for a type that
        /// can be cast to T, or the cast throws.
        /// </summary>
        public static T Deserialize<T>(this XmlSerializer serializer, string path)
        {
            T obj;

            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                obj = (T)serializer.Deserialize(fileStream);
            }

            return obj;
        }

        public static XmlWriterSettings CreateXmlWriterSettings()
        {
            return new XmlWriterSettings
            {
                Indent = true,
                Encoding = new UTF8Encoding(false),
            };
        }

        /// <summary>
        /// Same as CreateXmlWriterSettings but with no XML declaration, for output meant to be
        /// XAML.
        /// </summary>
        public static XmlWriterSettings CreateXamlWriterSettings()
        {
            return new XmlWriterSettings
            {
                Indent = true,
                OmitXmlDeclaration = true,
                Encoding = new UTF8Encoding(false),
            };
        }

        /// <summary>
        /// MoveToContent skips the declaration, whitespace and comments to reach the first element.
        /// Name is then its qualified name, so "&lt;Foo a='1'&gt;" gives "Foo".
        /// </summary>
        static string GetRootXmlName(string text)
        {
            string name;

            using (var stringReader = new StringReader(text))
            using (var xmlReader = XmlReader.Create(stringReader))
            {
                xmlReader.MoveToContent();
                name = xmlReader.Name;
            }

            return name;
        }

        /// <summary>
        /// Any failure returns null, including an empty clipboard, text that is not XML, or a
        /// different root element. A result that is not ClipboardData also gives null through the
        /// as cast.
        /// </summary>
        public static ClipboardData DeserializeClipboardData()
        {
            try
            {
                var serializer = new XmlSerializer(typeof(ClipboardData));

                using (var stringReader = new StringReader(Clipboard.GetText()))
                {
                    return (serializer.Deserialize(stringReader) as ClipboardData);
                }
            }
            catch 
            {
                // Do nothing..
            }

            return null;
        }


        public static object DeserializeClipboard()
        {
            try
            {
                var name = GetRootXmlName(Clipboard.GetText());

                // The root name is joined to the BaseDeviceSource namespace, so a root of "Foo"
                // looks up Namespace.Foo in that assembly. If no such type exists, GetType returns
                // null and the serializer constructor throws, which ends in the catch below.
                var serializer = new XmlSerializer(typeof(BaseDeviceSource).Assembly.GetType($"{typeof(BaseDeviceSource).Namespace}.{name}"));

                return serializer.Deserialize(new StringReader(Clipboard.GetText()));
            }
            catch
            {
                // Do nothing..
            }

            return null;
        }
    }
}
