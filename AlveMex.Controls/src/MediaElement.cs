using System.ComponentModel;
using System.Windows;

namespace AlveMex.Controls
{
    /// <summary>
    /// Video or audio player of a page (Data.MediaElement). Source is kept as text (a URL or a
    /// binding); nothing here plays it.
    /// </summary>
    public class MediaElement : SimpleControl
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(string), typeof(MediaElement));

        [Category("Common")]
        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
