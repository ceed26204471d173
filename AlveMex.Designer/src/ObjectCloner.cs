using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Deep copies of project objects, so an editor can work on a copy and the original stays as it
/// was until the edit is confirmed.
/// </summary>
public static class ObjectCloner
{
    /// <summary>
    /// The copy is made by writing the object with XmlSerializer and reading it back, so it holds
    /// what the project file would hold. Null gives null.
    /// </summary>
    public static T Clone<T>(T value)
    {
        if (value == null)
            return default(T);

        var serializer = new XmlSerializer(value.GetType());
        using (var stream = new MemoryStream())
        {
            serializer.Serialize(stream, value);
            stream.Position = 0;
            return (T)serializer.Deserialize(stream);
        }
    }
}
