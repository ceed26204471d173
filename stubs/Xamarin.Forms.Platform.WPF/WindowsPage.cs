// Stand-in for Xamarin.Forms.Platform.WPF: the page host (lays the main page out at its size) with its app bar, navigation view and toast.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Xamarin.Forms.Platform.WPF
{
    /// <summary>
    /// Shows the application's MainPage through its renderer, also after MainPage changes.
    /// </summary>
    public class WindowsPage : ContentControl
    {
        static readonly ViewToRendererConverter ViewConverter = new ViewToRendererConverter();

        readonly FrameworkElement _owner;
        Application _application;

        public WindowsPage(FrameworkElement owner)
        {
            _owner = owner;
            ToastControl = new ToastControl();
            // Forms lays the main page out at the size the page host gets.
            SizeChanged += (sender, e) => LayoutMainPage();
        }

        void LayoutMainPage()
        {
            if (_application?.MainPage != null && ActualWidth > 0 && ActualHeight > 0)
                _application.MainPage.Layout(new Rectangle(0, 0, ActualWidth, ActualHeight));
        }

        public IEnumerable NavigationItems { get; set; }
        public object SelectedNavigationItem { get; set; }
        public bool IsNavigationPaneOpen { get; set; }
        public bool IsSettingsVisible { get; set; }
        public ToastControl ToastControl { get; }

        public event SelectionChangedEventHandler NavigationViewSelectionChanged;

        public void LoadApplication(Application application)
        {
            if (_application != null)
                _application.PropertyChanged -= OnApplicationPropertyChanged;

            _application = application;
            Application.SetCurrentApplication(application);
            application.PropertyChanged += OnApplicationPropertyChanged;
            Content = ViewConverter.Convert(application.MainPage, null, null, null);
            LayoutMainPage();
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                Content = ViewConverter.Convert(_application.MainPage, null, null, null);
                LayoutMainPage();
            }
        }
    }

    /// <summary>
    /// Shows a text for three seconds.
    /// </summary>
    public class ToastControl : ContentControl
    {
        readonly DispatcherTimer _timer;

        public ToastControl()
        {
            Visibility = Visibility.Collapsed;
            _timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
            _timer.Tick += (sender, e) =>
            {
                _timer.Stop();
                Visibility = Visibility.Collapsed;
            };
        }

        public void Show(string text)
        {
            Content = text;
            Visibility = Visibility.Visible;
            _timer.Stop();
            _timer.Start();
        }
    }

    public class AppBar : Control
    {
        public bool IsMasterPresented { get; set; }

        public event EventHandler MenuButtonClick;
        public event EventHandler<object> PrimaryCommandClicked;
    }

    public class NavigationView : Control
    {
        public event EventHandler CloseButtonClicked;
    }
}
