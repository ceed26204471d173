/*
 * Holds a file name and a directory separately. Path joins them with Path.Combine, so a rooted
 * FileName replaces the directory and a null part makes Path throw.
 */
namespace App.Converters
{
    public sealed class FileLocation
    {
        string fileName;
        string directory;

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        public string Path
        {
            get { return System.IO.Path.Combine(GetDirectory(), FileName); }
        }

        public string GetDirectory()
        {
            return directory;
        }

        public void SetDirectory(string value)
        {
            directory = value;
        }
    }
}
