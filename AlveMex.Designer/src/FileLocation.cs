/*
 * Holds a file name and a path as plain settable properties with a public parameterless
 * constructor, the shape XmlSerializer needs to read and write it.
 */
using System.Xml.Serialization;

public sealed class FileLocation
{
    string _fileName;
    string _path;

    public FileLocation()
    {
    }

    public string FileName
    {
        get
        {
            return _fileName;
        }

        set
        {
            _fileName = value;
        }
    }

    public string Path
    {
        get
        {
            return _path;
        }

        set
        {
            _path = value;
        }
    }
}
