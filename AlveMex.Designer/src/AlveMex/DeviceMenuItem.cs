using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AlveMex
{
    /// <summary>
    /// The header of an Add Device Source menu item: the source's logo beside its description.
    /// </summary>
    public class DeviceMenuItem : ContentControl
    {
        private readonly Image image = new Image { Width = 32, Height = 32, Margin = new Thickness(0, 0, 8, 0) };
        private readonly TextBlock textBlock = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextWrapping = TextWrapping.Wrap };
        private string icon;

        public DeviceMenuItem()
        {
            var panel = new DockPanel();
            panel.Children.Add(image);
            panel.Children.Add(textBlock);
            Content = panel;
        }

        public string Text
        {
            get { return textBlock.Text; }
            set { textBlock.Text = value; }
        }

        /// <summary>The logo's URI; the image is read when it is shown.</summary>
        public string Icon
        {
            get { return icon; }
            set
            {
                icon = value;
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CreateOptions = BitmapCreateOptions.DelayCreation;
                bitmap.UriSource = new Uri(value);
                bitmap.EndInit();
                image.Source = bitmap;
            }
        }
    }
}
