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
    /// The devices of a group as tiles in rows of as many as fit (at most Columns); a tap opens the
    /// device's details. IsDirty is set when the group or its devices change and cleared by UpdateView.
    /// </summary>
    class DeviceBrowserElement : ContentView
    {
        public static readonly BindableProperty IsEmptyProperty = BindableProperty.Create(nameof(IsEmpty), typeof(bool), typeof(DeviceBrowserElement), true);
        public static readonly BindableProperty DeviceGroupProperty = BindableProperty.Create(nameof(DeviceGroup), typeof(string), typeof(DeviceBrowserElement), null, propertyChanged: OnGroupChanged);
        public static readonly BindableProperty GroupProperty = BindableProperty.Create(nameof(Group), typeof(string), typeof(DeviceBrowserElement), null, propertyChanged: OnGroupChanged);
        public static readonly BindableProperty HorizontalContentAlignmentProperty = BindableProperty.Create(nameof(HorizontalContentAlignment), typeof(LayoutAlignment), typeof(DeviceBrowserElement), LayoutAlignment.Fill);
        public static readonly BindableProperty VerticalContentAlignmentProperty = BindableProperty.Create(nameof(VerticalContentAlignment), typeof(LayoutAlignment), typeof(DeviceBrowserElement), LayoutAlignment.Fill);

        private readonly double _itemWidth;
        private readonly double _itemHeight;
        private readonly int _columns;
        private readonly double _spacingH;
        private readonly double _spacingV;
        private int _shownColumns;
        private bool _itemsFetched;
        private Group _group;
        private bool _isDirty = true;

        public event EventHandler IsDirtyChanged;

        public DeviceBrowserElement(double itemWidth, double itemHeight, int columns, int maxColumns)
        {
            _itemWidth = itemWidth;
            _itemHeight = itemHeight;
            _columns = Math.Min(columns, maxColumns);
        }

        /// <summary>
        /// A page's device browser: tiles of the given size and spacing, as many columns as fit.
        /// </summary>
        public DeviceBrowserElement(double itemWidth, double itemHeight, double spacingH, double spacingV)
            : this(itemWidth, itemHeight, int.MaxValue, int.MaxValue)
        {
            _spacingH = spacingH;
            _spacingV = spacingV;
        }

        /// <summary>
        /// The group collection that holds Group; when empty, Group is looked up in every collection.
        /// </summary>
        public string DeviceGroup
        {
            get { return (string)GetValue(DeviceGroupProperty); }
            set { SetValue(DeviceGroupProperty, value); }
        }

        public string Group
        {
            get { return (string)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        public LayoutAlignment HorizontalContentAlignment
        {
            get { return (LayoutAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        public LayoutAlignment VerticalContentAlignment
        {
            get { return (LayoutAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }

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
        /// A group named after the items were fetched is looked up at once.
        /// </summary>
        private static void OnGroupChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var element = (DeviceBrowserElement)bindable;

            if (element._itemsFetched)
                element.UpdateItems();
            element.IsDirty = true;
        }

        /// <summary>
        /// Looks the group up again and watches its device list.
        /// </summary>
        public void UpdateItems()
        {
            if (_group?.Devices != null)
                _group.Devices.CollectionChanged -= Devices_CollectionChanged;

            _itemsFetched = true;
            var collection = string.IsNullOrEmpty(DeviceGroup) ? null : Data.Groups.Current?.Collections.FirstOrDefault(c => c.Name == DeviceGroup);
            _group = collection != null ? collection.Groups?.FirstOrDefault(g => g.Name == Group) : Data.Groups.GetGroup(Group);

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

        /// <summary>
        /// As many tiles as fit the width (the screen's before the first layout), at most Columns.
        /// </summary>
        private int GetColumns(double width)
        {
            if (width <= 0)
                width = Xamarin.Forms.Device.Info.ScaledScreenSize.Width;

            return Math.Max(1, Math.Min(_columns, (int)((width + _spacingH) / (_itemWidth + _spacingH))));
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Tiles shown in another column count than the new width holds are placed again.
            if (_shownColumns != 0 && GetColumns(width) != _shownColumns)
                UpdateView();
        }

        public void UpdateView()
        {
            var grid = new Xamarin.Forms.Grid { ColumnSpacing = _spacingH, RowSpacing = _spacingV, HorizontalOptions = new LayoutOptions(HorizontalContentAlignment, false), VerticalOptions = new LayoutOptions(VerticalContentAlignment, false) };
            var devices = _group?.Devices?.ToArray() ?? new GroupDevice[0];
            _shownColumns = GetColumns(Width);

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
                grid.Children.Add(tile, i % _shownColumns, i / _shownColumns);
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
