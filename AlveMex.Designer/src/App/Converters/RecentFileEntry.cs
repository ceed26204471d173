using System.ComponentModel;

namespace App.Converters
{
    /// <summary>
    /// One entry of the recent-file list: the project path and its 1-based position, which
    /// RecentFileList renumbers after every change.
    /// </summary>
    public sealed class RecentFileEntry : INotifyPropertyChanged
    {
        private string path;
        private int number;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Path
        {
            get => path;
            set
            {
                path = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Path)));
            }
        }

        public int Number
        {
            get => number;
            set
            {
                number = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Number)));
            }
        }
    }
}
