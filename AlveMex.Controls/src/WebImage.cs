/*
 * Declares the bindable settings of a SimpleControl-based image: how it stretches, its source
 * string, and whether and how often it refreshes.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

namespace AlveMex.Controls
{
    public class WebImage : SimpleControl
    {
        /// <summary>
        /// Defaults to Stretch.Uniform, which scales the image to fit while keeping its aspect
        /// ratio.
        /// </summary>
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(WebImage), new PropertyMetadata(Stretch.Uniform));

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(string), typeof(WebImage));

        [Category("Common")]
        public string Source
        {
            get => (string)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        /// <summary>
        /// Auto refresh starts off and the interval starts at -1; neither value is checked here, so
        /// any bool or int is stored.
        /// </summary>
        public static readonly DependencyProperty AutoRefreshProperty =
            DependencyProperty.Register("AutoRefresh", typeof(bool), typeof(WebImage), new PropertyMetadata(false));

        [Category("Common")]
        public bool AutoRefresh
        {
            get => (bool)GetValue(AutoRefreshProperty);
            set => SetValue(AutoRefreshProperty, value);
        }

        public static readonly DependencyProperty AutoRefreshIntervalProperty =
            DependencyProperty.Register("AutoRefreshInterval", typeof(int), typeof(WebImage), new PropertyMetadata(-1));

        [Category("Common")]
        public int AutoRefreshInterval
        {
            get => (int)GetValue(AutoRefreshIntervalProperty);
            set => SetValue(AutoRefreshIntervalProperty, value);
        }
    }
}
