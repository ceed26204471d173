// Stand-in for Xamarin.Forms.Platform.WPF: the page host (lays the main page out at its size, shows its navigation pane and toast), the app bar and the navigation view.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Xamarin.Forms.Platform.WPF
{
    using Binding = System.Windows.Data.Binding;
    using Button = System.Windows.Controls.Button;
    using Grid = System.Windows.Controls.Grid;
    using Thickness = System.Windows.Thickness;

    /// <summary>
    /// Shows the application's MainPage through its renderer, also after MainPage changes; its navigation
    /// pane over the page's left side and its toast at the bottom.
    /// </summary>
    public class WindowsPage : ContentControl
    {
        static readonly ViewToRendererConverter ViewConverter = new ViewToRendererConverter();

        readonly FrameworkElement _owner;
        readonly ContentControl _pageHost = new ContentControl();
        readonly NavigationView _navigationView = new NavigationView { HorizontalAlignment = HorizontalAlignment.Left };
        Application _application;

        public WindowsPage(FrameworkElement owner)
        {
            _owner = owner;
            ToastControl = new ToastControl { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(0, 0, 0, 24) };
            var root = new Grid();
            root.Children.Add(_pageHost);
            root.Children.Add(_navigationView);
            root.Children.Add(ToastControl);
            Content = root;
            _navigationView.SelectionChanged += (sender, e) => NavigationViewSelectionChanged?.Invoke(this, e);
            _navigationView.CloseButtonClicked += (sender, e) => IsNavigationPaneOpen = false;
            // Forms lays the main page out at the size the page host gets.
            SizeChanged += (sender, e) => LayoutMainPage();
        }

        void LayoutMainPage()
        {
            if (_application?.MainPage != null && ActualWidth > 0 && ActualHeight > 0)
                _application.MainPage.Layout(new Rectangle(0, 0, ActualWidth, ActualHeight));
        }

        public IEnumerable NavigationItems
        {
            get => _navigationView.ItemsSource;
            set => _navigationView.ItemsSource = value;
        }

        public object SelectedNavigationItem
        {
            get => _navigationView.SelectedItem;
            set => _navigationView.SelectedItem = value;
        }

        public bool IsNavigationPaneOpen
        {
            get => _navigationView.IsPaneOpen;
            set => _navigationView.IsPaneOpen = value;
        }

        public bool IsSettingsVisible
        {
            get => _navigationView.IsSettingsVisible;
            set => _navigationView.IsSettingsVisible = value;
        }

        public ToastControl ToastControl { get; }

        /// <summary>The user picked a navigation item; the event's Source is the list (a Selector).</summary>
        public event SelectionChangedEventHandler NavigationViewSelectionChanged;

        public void LoadApplication(Application application)
        {
            if (_application != null)
                _application.PropertyChanged -= OnApplicationPropertyChanged;

            _application = application;
            Application.SetCurrentApplication(application);
            application.PropertyChanged += OnApplicationPropertyChanged;
            _pageHost.Content = ViewConverter.Convert(application.MainPage, null, null, null);
            LayoutMainPage();
        }

        void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                _pageHost.Content = ViewConverter.Convert(_application.MainPage, null, null, null);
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
            Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Foreground = System.Windows.Media.Brushes.White, Background = System.Windows.Media.Brushes.Black, Padding = new Thickness(12, 6, 12, 6) };
            Visibility = Visibility.Visible;
            _timer.Stop();
            _timer.Start();
        }
    }

    /// <summary>
    /// The app bar: a menu button (toggles IsMasterPresented, raises MenuButtonClick), the title, and a
    /// button for each of the PrimaryCommands showing its Text (raises PrimaryCommandClicked with the command).
    /// </summary>
    public class AppBar : ContentControl
    {
        public static readonly DependencyProperty IsMasterPresentedProperty = DependencyProperty.Register(
            nameof(IsMasterPresented), typeof(bool), typeof(AppBar), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(AppBar), new PropertyMetadata(null, (d, e) => ((AppBar)d)._title.Text = (string)e.NewValue));

        public static readonly DependencyProperty PrimaryCommandsProperty = DependencyProperty.Register(
            nameof(PrimaryCommands), typeof(IEnumerable), typeof(AppBar), new PropertyMetadata(null, (d, e) => ((AppBar)d).OnPrimaryCommandsChanged(e.OldValue, e.NewValue)));

        readonly TextBlock _title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
        readonly StackPanel _commands = new StackPanel { Orientation = Orientation.Horizontal };

        public AppBar()
        {
            var menu = new Button { Content = "\u2630", Padding = new Thickness(8, 4, 8, 4) };
            menu.Click += (sender, e) =>
            {
                IsMasterPresented = !IsMasterPresented;
                MenuButtonClick?.Invoke(this, EventArgs.Empty);
            };
            DockPanel.SetDock(menu, Dock.Left);
            DockPanel.SetDock(_commands, Dock.Right);
            var bar = new DockPanel();
            bar.Children.Add(menu);
            bar.Children.Add(_commands);
            bar.Children.Add(_title);
            Content = bar;
        }

        public bool IsMasterPresented
        {
            get => (bool)GetValue(IsMasterPresentedProperty);
            set => SetValue(IsMasterPresentedProperty, value);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public IEnumerable PrimaryCommands
        {
            get => (IEnumerable)GetValue(PrimaryCommandsProperty);
            set => SetValue(PrimaryCommandsProperty, value);
        }

        public event EventHandler MenuButtonClick;
        public event EventHandler<object> PrimaryCommandClicked;

        void OnPrimaryCommandsChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCommands)
                oldCommands.CollectionChanged -= OnPrimaryCommandsCollectionChanged;
            if (newValue is INotifyCollectionChanged newCommands)
                newCommands.CollectionChanged += OnPrimaryCommandsCollectionChanged;
            ShowCommands();
        }

        void OnPrimaryCommandsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => ShowCommands();

        void ShowCommands()
        {
            _commands.Children.Clear();
            foreach (var command in PrimaryCommands ?? Array.Empty<object>())
            {
                var button = new Button { Padding = new Thickness(8, 4, 8, 4) };
                button.SetBinding(ContentProperty, new Binding("Text") { Source = command });
                button.Click += (sender, e) => PrimaryCommandClicked?.Invoke(this, command);
                _commands.Children.Add(button);
            }
        }
    }

    /// <summary>
    /// The navigation pane, shown while IsPaneOpen: a close button (raises CloseButtonClicked) over the list
    /// of navigation items, each shown by its Title, and the settings entry while IsSettingsVisible.
    /// </summary>
    public class NavigationView : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(NavigationView), new PropertyMetadata(null, (d, e) => ((NavigationView)d)._list.ItemsSource = (IEnumerable)e.NewValue));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(NavigationView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NavigationView)d)._list.SelectedItem = e.NewValue));

        public static readonly DependencyProperty IsPaneOpenProperty = DependencyProperty.Register(
            nameof(IsPaneOpen), typeof(bool), typeof(NavigationView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NavigationView)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty IsSettingsVisibleProperty = DependencyProperty.Register(
            nameof(IsSettingsVisible), typeof(bool), typeof(NavigationView), new PropertyMetadata(false, (d, e) => ((NavigationView)d)._settings.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        readonly ListBox _list = new ListBox { DisplayMemberPath = "Title", BorderThickness = new Thickness(0) };
        readonly TextBlock _settings = new TextBlock { Text = "Settings", Margin = new Thickness(8), Visibility = Visibility.Collapsed };

        public NavigationView()
        {
            Visibility = Visibility.Collapsed;
            MinWidth = 200;
            var close = new Button { Content = "\u2715", HorizontalAlignment = HorizontalAlignment.Right, Padding = new Thickness(8, 4, 8, 4) };
            close.Click += (sender, e) => CloseButtonClicked?.Invoke(this, EventArgs.Empty);
            _list.SelectionChanged += (sender, e) =>
            {
                SelectedItem = _list.SelectedItem;
                SelectionChanged?.Invoke(sender, e);
            };
            DockPanel.SetDock(close, Dock.Top);
            DockPanel.SetDock(_settings, Dock.Bottom);
            var pane = new DockPanel { Background = SystemColors.WindowBrush };
            pane.Children.Add(close);
            pane.Children.Add(_settings);
            pane.Children.Add(_list);
            Content = pane;
        }

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool IsPaneOpen
        {
            get => (bool)GetValue(IsPaneOpenProperty);
            set => SetValue(IsPaneOpenProperty, value);
        }

        public bool IsSettingsVisible
        {
            get => (bool)GetValue(IsSettingsVisibleProperty);
            set => SetValue(IsSettingsVisibleProperty, value);
        }

        /// <summary>An item was picked or SelectedItem set; the event's Source is the list (a Selector).</summary>
        public event SelectionChangedEventHandler SelectionChanged;
        public event EventHandler CloseButtonClicked;
    }
}
