using AlveMex.App.Pages;
using AlveMex.Data;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using View = Xamarin.Forms.View;

namespace AlveMex.App.Views
{
    /// <summary>
    /// The devices of a group as tiles in rows of Columns; a tap opens the device's details.
    /// IsDirty is set when the group's devices change and cleared by UpdateView.
    /// </summary>
    class DeviceBrowserElement : ContentView
    {
        public static readonly BindableProperty IsEmptyProperty = BindableProperty.Create(nameof(IsEmpty), typeof(bool), typeof(DeviceBrowserElement), true);

        private readonly double _itemWidth;
        private readonly double _itemHeight;
        private readonly int _columns;
        private Group _group;
        private bool _isDirty = true;

        public event EventHandler IsDirtyChanged;

        public DeviceBrowserElement(double itemWidth, double itemHeight, int columns, int maxColumns)
        {
            _itemWidth = itemWidth;
            _itemHeight = itemHeight;
            _columns = Math.Min(columns, maxColumns);
        }

        public string Group { get; set; }

        public bool IsEmpty
        {
            get { return (bool)GetValue(IsEmptyProperty); }
            private set { SetValue(IsEmptyProperty, value); }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            private set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;
                    IsDirtyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Looks the group up again and watches its device list.
        /// </summary>
        public void UpdateItems()
        {
            if (_group?.Devices != null)
                _group.Devices.CollectionChanged -= Devices_CollectionChanged;

            _group = Data.Groups.GetGroup(Group);

            if (_group?.Devices != null)
                _group.Devices.CollectionChanged += Devices_CollectionChanged;
        }

        private void Devices_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            IsDirty = true;
        }

        /// <summary>
        /// The device's tile page (its variable "&lt;device&gt;.TileTemplate"), built with the
        /// device as context; null when the device has none.
        /// </summary>
        private View CreateTile(string deviceName)
        {
            string template = App.CommService.GetVariableValue(deviceName + ".TileTemplate");

            if (string.IsNullOrEmpty(template))
                return null;

            try
            {
                if (PageCreator.GetPageData(template) is AlveMexTilePage data)
                {
                    string height = XamlConverters.ConvertDoubleToString(_itemHeight);
                    return new TilePageBuilder(deviceName, data, true, height).PageController.Control;
                }
            }
            catch (Exception ex)
            {
                AppManagerBase.Current.ShowToast(ex.Message);
            }

            return null;
        }

        public void UpdateView()
        {
            var grid = new Xamarin.Forms.Grid { ColumnSpacing = 0, RowSpacing = 0 };
            var devices = _group?.Devices?.ToArray() ?? new GroupDevice[0];

            for (int i = 0; i < devices.Length; i++)
            {
                string deviceName = devices[i].DeviceName;
                View tile = CreateTile(deviceName);

                // A device without a tile page gets a plain button that opens its details.
                if (tile == null)
                {
                    tile = ControlFactory.CreateButton(devices[i].DisplayName ?? deviceName, async x =>
                    {
                        try
                        {
                            await App.Current.DetailPage.OpenDeviceDetails(deviceName);
                        }
                        catch (Exception ex)
                        {
                            AppManagerBase.Current.ShowToast(ex.Message);
                        }
                    });
                }

                tile.WidthRequest = _itemWidth;
                tile.HeightRequest = _itemHeight;
                grid.Children.Add(tile, i % _columns, i / _columns);
            }

            Content = grid;
            IsEmpty = devices.Length == 0;
            IsDirty = false;
        }
    }

    /// <summary>
    /// A group's background image name for the page's BackgroundImage; empty means none.
    /// </summary>
    class BackgroundImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string) ? null : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    /// <summary>
    /// The view of a page browser: shows the page named by Page, with Device as device context.
    /// </summary>
    class PageBrowserElement : ContentView
    {
        public static readonly BindableProperty PageProperty = BindableProperty.Create(nameof(Page), typeof(string), typeof(PageBrowserElement), null);
        public static readonly BindableProperty DeviceProperty = BindableProperty.Create(nameof(Device), typeof(string), typeof(PageBrowserElement), null);

        public string Page
        {
            get { return (string)GetValue(PageProperty); }
            set { SetValue(PageProperty, value); }
        }

        public string Device
        {
            get { return (string)GetValue(DeviceProperty); }
            set { SetValue(DeviceProperty, value); }
        }
    }
}
