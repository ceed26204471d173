using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlveMex.Forms.Platform.WPF
{
    public enum MobileOS
    {
        None,
        Android,
        iOS,
        macOS,
        MacCatalyst,
        tvOS,
        watchOS,
    }

    /// <summary>
    /// The phone frame of the simulator: screen size and orientation, theme colours, status and
    /// navigation bars. A RootPage, once set, is shown as the content.
    /// </summary>
    public class MobileDeviceControl : ContentControl
    {
        public static readonly DependencyProperty RootPageProperty =
            DependencyProperty.Register(nameof(RootPage), typeof(FrameworkElement), typeof(MobileDeviceControl), new PropertyMetadata(null, (s, e) => ((MobileDeviceControl)s).Content = e.NewValue));
        public static readonly DependencyProperty IsReadyProperty =
            DependencyProperty.Register(nameof(IsReady), typeof(bool), typeof(MobileDeviceControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsLandscapeProperty =
            DependencyProperty.Register(nameof(IsLandscape), typeof(bool), typeof(MobileDeviceControl), new PropertyMetadata(false));
        public static readonly DependencyProperty ScreenWidthProperty =
            DependencyProperty.Register(nameof(ScreenWidth), typeof(double), typeof(MobileDeviceControl), new PropertyMetadata(0d));
        public static readonly DependencyProperty ScreenHeightProperty =
            DependencyProperty.Register(nameof(ScreenHeight), typeof(double), typeof(MobileDeviceControl), new PropertyMetadata(0d));
        public static readonly DependencyProperty AccentColorProperty =
            DependencyProperty.Register(nameof(AccentColor), typeof(Color), typeof(MobileDeviceControl));
        public static readonly DependencyProperty IsDarkBackgroundProperty =
            DependencyProperty.Register(nameof(IsDarkBackground), typeof(bool), typeof(MobileDeviceControl), new PropertyMetadata(false));
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register(nameof(BackgroundColor), typeof(Color), typeof(MobileDeviceControl), new PropertyMetadata(Colors.White));
        public static readonly DependencyProperty ForegroundColorProperty =
            DependencyProperty.Register(nameof(ForegroundColor), typeof(Color), typeof(MobileDeviceControl), new PropertyMetadata(Colors.Black));
        public static readonly DependencyProperty BackgroundImageProperty =
            DependencyProperty.Register(nameof(BackgroundImage), typeof(string), typeof(MobileDeviceControl), new PropertyMetadata(null));
        public static readonly DependencyProperty IsStatusBarVisibleProperty =
            DependencyProperty.Register(nameof(IsStatusBarVisible), typeof(bool), typeof(MobileDeviceControl), new PropertyMetadata(true));
        public static readonly DependencyProperty IsNavigationBarVisibleProperty =
            DependencyProperty.Register(nameof(IsNavigationBarVisible), typeof(bool), typeof(MobileDeviceControl), new PropertyMetadata(true));

        public FrameworkElement RootPage
        {
            get { return (FrameworkElement)GetValue(RootPageProperty); }
            set { SetValue(RootPageProperty, value); }
        }

        /// <summary>
        /// Cleared while the screen size and orientation are being changed.
        /// </summary>
        public bool IsReady
        {
            get { return (bool)GetValue(IsReadyProperty); }
            set { SetValue(IsReadyProperty, value); }
        }

        public bool IsLandscape
        {
            get { return (bool)GetValue(IsLandscapeProperty); }
            set { SetValue(IsLandscapeProperty, value); }
        }

        public double ScreenWidth
        {
            get { return (double)GetValue(ScreenWidthProperty); }
            set { SetValue(ScreenWidthProperty, value); }
        }

        public double ScreenHeight
        {
            get { return (double)GetValue(ScreenHeightProperty); }
            set { SetValue(ScreenHeightProperty, value); }
        }

        public Color AccentColor
        {
            get { return (Color)GetValue(AccentColorProperty); }
            set { SetValue(AccentColorProperty, value); }
        }

        public bool IsDarkBackground
        {
            get { return (bool)GetValue(IsDarkBackgroundProperty); }
            set { SetValue(IsDarkBackgroundProperty, value); }
        }

        public Color BackgroundColor
        {
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }

        public Color ForegroundColor
        {
            get { return (Color)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        /// <summary>
        /// File name under the project's Resources folder (see BackgroundImageConverter).
        /// </summary>
        public string BackgroundImage
        {
            get { return (string)GetValue(BackgroundImageProperty); }
            set { SetValue(BackgroundImageProperty, value); }
        }

        public bool IsStatusBarVisible
        {
            get { return (bool)GetValue(IsStatusBarVisibleProperty); }
            set { SetValue(IsStatusBarVisibleProperty, value); }
        }

        public bool IsNavigationBarVisible
        {
            get { return (bool)GetValue(IsNavigationBarVisibleProperty); }
            set { SetValue(IsNavigationBarVisibleProperty, value); }
        }

        public event EventHandler NavigationBarBackButtonClicked;
    }
}
