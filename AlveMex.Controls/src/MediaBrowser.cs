using System.ComponentModel;
using System.Windows;

namespace AlveMex.Controls
{
    /// <summary>
    /// Browser of the media of a UPnP server, played on a renderer (Data.MediaBrowser). Server and
    /// Renderer hold device names the designer offers; the designer gives a new one an item height
    /// of 60.
    /// </summary>
    public class MediaBrowser : SimpleControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(string), typeof(MediaBrowser));

        [Category("Common")]
        public string ItemsSource
        {
            get => (string)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty ServerProperty =
            DependencyProperty.Register("Server", typeof(string), typeof(MediaBrowser));

        [Category("Common")]
        public string Server
        {
            get => (string)GetValue(ServerProperty);
            set => SetValue(ServerProperty, value);
        }

        public static readonly DependencyProperty RendererProperty =
            DependencyProperty.Register("Renderer", typeof(string), typeof(MediaBrowser));

        [Category("Common")]
        public string Renderer
        {
            get => (string)GetValue(RendererProperty);
            set => SetValue(RendererProperty, value);
        }

        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(MediaBrowser), new PropertyMetadata(double.NaN));

        [Category("Layout")]
        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }
    }
}
