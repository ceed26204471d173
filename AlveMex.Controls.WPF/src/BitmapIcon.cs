using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlveMex.Controls.WPF
{
    /// <summary>
    /// Displays a Windows icon based on a BitmapSource.
    /// </summary>
    public class BitmapIcon : Control
    {
        /// <summary>
        /// Identifies the <see cref="ShowAsMonochrome"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowAsMonochromeProperty = DependencyProperty.Register("ShowAsMonochrome", typeof(bool), typeof(BitmapIcon), new PropertyMetadata((object)true));
        /// <summary>
        /// Identifies the <see cref="Stretch"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register(nameof(Stretch), typeof(Stretch), typeof(BitmapIcon), new PropertyMetadata((object)Stretch.Uniform));
        /// <summary>
        /// Identifies the <see cref="UriSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register(nameof(UriSource), typeof(Uri), typeof(BitmapIcon), new PropertyMetadata((object)null, new PropertyChangedCallback(BitmapIcon.OnUriSourceChanged)));
        /// <summary>
        /// Identifies the <see cref="ImageSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(nameof(ImageSource), typeof(ImageSource), typeof(BitmapIcon));

        /// <summary>
        /// Makes the control look up a default style keyed by its own type; without it, it would
        /// use the base Control style.
        /// </summary>
        static BitmapIcon() => FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BitmapIcon), (PropertyMetadata)new FrameworkPropertyMetadata((object)typeof(BitmapIcon)));

        /// <summary>
        /// Gets or sets whether to render the BitmapIcon as a monochrome icon.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the BitmapIcon should be rendered as a monochrome icon; otherwise, <c>false</c>.
        /// </value>
        public bool ShowAsMonochrome
        {
            get => (bool)this.GetValue(BitmapIcon.ShowAsMonochromeProperty);
            set => this.SetValue(BitmapIcon.ShowAsMonochromeProperty, (object)value);
        }

        /// <summary>
        /// Gets or sets the graphics stretch value to use when rendering the BitmapIcon.
        /// </summary>
        /// <value>The graphics stretch value.</value>
        public Stretch Stretch
        {
            get => (Stretch)this.GetValue(BitmapIcon.StretchProperty);
            set => this.SetValue(BitmapIcon.StretchProperty, (object)value);
        }

        /// <summary>
        /// Gets or sets the URL source for the image used to create the BitmapIcon.
        /// </summary>
        /// <value>The URL source.</value>
        public Uri UriSource
        {
            get => (Uri)this.GetValue(BitmapIcon.UriSourceProperty);
            set => this.SetValue(BitmapIcon.UriSourceProperty, (object)value);
        }

        /// <summary>
        /// Gets or sets the ImageSource to use to create the BitmapIcon.
        /// </summary>
        /// <value>The image source.</value>
        public ImageSource ImageSource
        {
            get => (ImageSource)this.GetValue(BitmapIcon.ImageSourceProperty);
            set => this.SetValue(BitmapIcon.ImageSourceProperty, (object)value);
        }

        /// <summary>
        /// Runs only when UriSource changes; setting ImageSource directly bypasses this loader.
        /// </summary>
        private static void OnUriSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BitmapIcon bitmapIcon = obj as BitmapIcon;
            if (bitmapIcon == null)
                return;
            if (bitmapIcon.UriSource != (Uri)null)
            {
                try
                {
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = bitmapIcon.UriSource;
                    // Forces a fresh read even if the same URI was loaded before, so a replaced
                    // file shows up.
                    bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    // Decodes the whole image during EndInit, so the source is not held open
                    // afterwards.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                    bitmapIcon.ImageSource = (ImageSource)bitmapImage;
                }
                catch
                {
                }
            }
            else
                bitmapIcon.ImageSource = (ImageSource)null;
        }
    }
}
