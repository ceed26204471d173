using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using AlveMex.AutoGen;
using Legacy = AlveMex.Data.Legacy;

namespace AlveMex.App
{
    /// <summary>
    /// Converts the controls of a legacy page (AlveMex.Data.Legacy, sizes in device pixels) into
    /// the current page model (96-DPI design units): each legacy control becomes the current
    /// control of the same name, with the properties they share; text, image and color sources
    /// become bindings, states and visibility become data triggers, scripts become event triggers.
    /// Theme colors are gathered as brushes, and device browsers get their own device groups.
    /// </summary>
    class PageLayoutBuilder
    {
        static readonly string[] ScriptEvents = { "Clicked", "Pressed", "Released", "SelectionChanged", "ItemClicked", "Navigated", "PlaybackStateChanged" };
        static readonly string[] ScaledSizes = { "FontSize", "BorderThickness", "BorderRadius", "StrokeThickness", "ThumbHeight", "ItemHeight", "ItemWidth", "HorizontalSpacing", "VerticalSpacing" };
        static readonly Dictionary<string, string> RenamedProperties = new Dictionary<string, string>
        {
            { "BorderRadius", "CornerRadius" }, { "ThumbImage", "Thumb" }, { "ThumbHeight", "ThumbSize" },
            { "Interval", "RepeatInterval" }, { "RefreshRate", "RefreshInterval" }, { "Temperature", "ColorTemperature" }
        };
        static readonly Dictionary<string, string> RenamedControls = new Dictionary<string, string>
        {
            { "Image", "ImageElement" }, { "HyperlinkButton", "Button" }, { "WebVideo", "MediaElement" }, { "MjpegView", "MediaElement" }
        };

        readonly double _scaleX;
        readonly double _scaleY;
        readonly List<Data.SolidColorBrush> _brushes = new List<Data.SolidColorBrush>();
        readonly Data.GroupCollection _deviceGroups = new Data.GroupCollection()
        {
            Name = "Devices",
            DisplayName = "Devices",
            Icon = Data.FontSymbol.Home.ToString(),
            Groups = new Data.ExtendedObservableCollection<Data.Group>()
        };
        Dictionary<string, Tuple<double, double>> _tileSizes = new Dictionary<string, Tuple<double, double>>();
        Data.Device[] _devices = new Data.Device[0];

        public PageLayoutBuilder(double dpiX, double dpiY)
        {
            _scaleX = 96 / dpiX;
            _scaleY = 96 / dpiY;
        }

        /// <summary>
        /// The page content; a page that scrolls gets it inside a ScrollViewer.
        /// </summary>
        public Data.BaseControl1 CreateContent(Legacy.PageControl page)
        {
            var content = Convert(page.Content);

            if (IsScrolling(page.HorizontalScrollBarVisibility) || IsScrolling(page.VerticalScrollBarVisibility))
            {
                return new Data.ScrollViewer()
                {
                    Content = content,
                    HorizontalScrollBarVisibility = page.HorizontalScrollBarVisibility,
                    VerticalScrollBarVisibility = page.VerticalScrollBarVisibility
                };
            }

            return content;
        }

        /// <summary>
        /// The size of the page content in design units (0 where the legacy control had none).
        /// </summary>
        public Tuple<double, double> GetDesignSize(Legacy.PageControl page)
        {
            return new Tuple<double, double>(Scale(page.Content?.Width ?? 0, _scaleX), Scale(page.Content?.Height ?? 0, _scaleY));
        }

        /// <summary>
        /// Design sizes of the tile pages by file name: device browsers take their tile size from them.
        /// </summary>
        public void SetTileSizes(Dictionary<string, Tuple<double, double>> tileSizes)
        {
            _tileSizes = tileSizes;
        }

        public void SetDevices(Data.Device[] devices)
        {
            _devices = devices;
        }

        public IEnumerable<Data.SolidColorBrush> GetBrushes()
        {
            return _brushes;
        }

        /// <summary>
        /// The groups created for device browsers that filter by device type.
        /// </summary>
        public Data.GroupCollection GetDeviceGroups()
        {
            return _deviceGroups;
        }

        /// <summary>
        /// "5", "5,10" or "l,t,r,b", each part scaled (left/right on X, top/bottom on Y).
        /// </summary>
        public string ConvertThickness(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            var parts = value.Split(',');

            return string.Join(",", parts.Select((part, i) => double.TryParse(part, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number)
                ? ToString(Scale(number, i % 2 == 0 ? _scaleX : _scaleY))
                : part.Trim()));
        }

        static bool IsScrolling(string visibility)
        {
            return !string.IsNullOrEmpty(visibility) && visibility != "Disabled";
        }

        static double Scale(double value, double scale)
        {
            return Math.Round(value * scale, 1);
        }

        static string ToString(double value)
        {
            return XamlConverters.ConvertDoubleToString(value);
        }

        Data.BaseControl1 Convert(Legacy.BaseControl1 legacy)
        {
            if (legacy == null)
                return null;

            var name = legacy.GetType().Name;
            var type = typeof(Data.BaseControl1).Assembly.GetType("AlveMex.Data." + (RenamedControls.TryGetValue(name, out var renamed) ? renamed : name));

            if (type == null || type.IsAbstract)
                return null;

            var states = (legacy.GetType().GetProperty("States")?.GetValue(legacy) as Legacy.OnOffStatesProperty)?.Value;
            Data.BaseControl1 control;

            // A switch with states is checked while its variable holds the on state and writes
            // the on and off states.
            if (legacy is Legacy.ToggleSwitch && states != null)
                control = DataExtensions.CreateToggleSwitch(states.StateVariable, states.OnState, states.OffState, false);
            else
                control = (Data.BaseControl1)Activator.CreateInstance(type);

            control.Name = legacy.Name;
            control.Width = legacy.Width > 0 ? ToString(Scale(legacy.Width, _scaleX)) : null;
            control.Height = legacy.Height > 0 ? ToString(Scale(legacy.Height, _scaleY)) : null;
            control.Left = Scale(legacy.Left, _scaleX);
            control.Top = Scale(legacy.Top, _scaleY);
            control.Rotation = legacy.Rotation != 0 ? ToString(legacy.Rotation) : null;
            control.Opacity = legacy.Opacity != 1 ? ToString(legacy.Opacity) : null;
            control.Column = legacy.Column;
            control.Row = legacy.Row;
            control.ColumnSpan = legacy.ColumnSpan;
            control.RowSpan = legacy.RowSpan;
            control.HorizontalAlignment = legacy.HorizontalAlignment;
            control.VerticalAlignment = legacy.VerticalAlignment;
            control.Margin = ConvertThickness(legacy.Margin);

            foreach (var property in legacy.GetType().GetProperties().Where(p => p.DeclaringType != typeof(Legacy.BaseControl1)))
            {
                // The On/Off/Pressed variants are states (below); "Pressed" itself is a script.
                if ((!property.Name.StartsWith("On") && !property.Name.StartsWith("Off") && !property.Name.StartsWith("Pressed")) || ScriptEvents.Contains(property.Name))
                    SetValue(control, property.Name, property.GetValue(legacy), property);
            }

            if (states != null && !(legacy is Legacy.ToggleSwitch))
            {
                AddState(control, legacy, "On", states.StateVariable, states.OnState);
                AddState(control, legacy, "Off", states.StateVariable, states.OffState);
            }

            switch (legacy)
            {
                case Legacy.Canvas canvas:
                    ((Data.Panel)control).Items = ConvertItems(canvas.Items);
                    break;
                case Legacy.StackPanel stackPanel:
                    ((Data.Panel)control).Items = ConvertItems(stackPanel.Items);
                    break;
                case Legacy.WrapPanel wrapPanel:
                    ((Data.Panel)control).Items = ConvertItems(wrapPanel.Items);
                    break;
                case Legacy.Grid grid:
                    var target = (Data.Grid)control;
                    target.Items = ConvertItems(grid.Items);
                    target.RowDefinitions = grid.RowDefinitions?.Select(row => new Data.RowDefinition() { Name = row.Name, Height = ConvertGridLength(row.Height, _scaleY) }).ToList();
                    target.ColumnDefinitions = grid.ColumnDefinitions?.Select(column => new Data.ColumnDefinition() { Name = column.Name, Width = ConvertGridLength(column.Width, _scaleX) }).ToList();
                    break;
                case Legacy.BaseSelector selector:
                    ((Data.BaseSelector)control).Items = selector.Items?.Select(item => CreateListItem(control, item)).ToList();
                    break;
                case Legacy.HyperlinkButton hyperlink:
                    if (!string.IsNullOrEmpty(hyperlink.NavigatePage))
                        control.AddEventTrigger("Clicked", new Data.MethodAction() { TargetName = "App", Method = "PushPage", Parameters = hyperlink.NavigatePage });
                    break;
                case Legacy.DeviceBrowser deviceBrowser:
                    SetDevices((Data.DeviceBrowser)control, deviceBrowser);
                    break;
            }

            var visibility = legacy.Visibility?.Value;

            if (visibility != null)
            {
                var conditions = (visibility.Conditions ?? new List<Legacy.VisibilityCondition>()).Select(c => new Data.VisibilityCondition() { Variable = c.Variable, VisibleValue = c.VisibleValue, IsRegularExpression = false }).ToList();

                if (!string.IsNullOrEmpty(visibility.VisibilityVariable))
                    conditions.Insert(0, new Data.VisibilityCondition() { Variable = visibility.VisibilityVariable, VisibleValue = visibility.VisibleValue, IsRegularExpression = false });

                // Any of the conditions (OR) shows the element: one trigger each; all of them (AND): one multi trigger.
                if (conditions.Count == 1 || visibility.ConditionsOperator == Legacy.VisibilityConditionOperator.OR)
                {
                    foreach (var condition in conditions)
                        control.SetVisibility(condition.Variable, condition.VisibleValue, false);
                }
                else if (conditions.Count > 1)
                {
                    control.SetVisibility(conditions);
                }
            }

            return control;
        }

        List<Data.BaseControl1> ConvertItems(List<object> items)
        {
            return items?.OfType<Legacy.BaseControl1>().Select(Convert).Where(item => item != null).ToList();
        }

        string ConvertGridLength(string value, double scale)
        {
            return double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number) ? ToString(Scale(number, scale)) : value;
        }

        Data.ListItem CreateListItem(Data.BaseControl1 selector, Legacy.ListItem item)
        {
            Data.ListItem listItem = selector is Data.ComboBox ? (Data.ListItem)new Data.ComboBoxItem() : new Data.GridViewItem();

            listItem.Value = item.Value;
            listItem.Icon = item.Image?.Value?.ImageName;
            SetValue(listItem, "Text", item.Text, null);

            return listItem;
        }

        /// <summary>
        /// The On/Off variants of text, image and appearance become setters of a trigger on the
        /// state variable: they are applied to a blank control and each property they set is one setter.
        /// </summary>
        void AddState(Data.BaseControl1 control, Legacy.BaseControl1 legacy, string prefix, string variable, string value)
        {
            var blank = (Data.BaseControl1)Activator.CreateInstance(control.GetType());
            var state = (Data.BaseControl1)Activator.CreateInstance(control.GetType());

            foreach (var property in legacy.GetType().GetProperties().Where(p => p.Name.StartsWith(prefix) && !ScriptEvents.Contains(p.Name)))
                SetValue(state, property.Name.Substring(prefix.Length), property.GetValue(legacy), property);

            var setters = state.GetType().GetProperties()
                .Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetValue(state) != null && !Equals(p.GetValue(state), p.GetValue(blank)))
                .Select(p => new Data.Setter() { Property = p.Name, Value = (string)p.GetValue(state) })
                .ToArray();

            if (setters.Length > 0 && !string.IsNullOrEmpty(variable))
                control.AddDataTrigger(variable, value, false, setters);
        }

        /// <summary>
        /// Sets the legacy value on the current element's property of the same name, converting
        /// it on the way (sizes scaled, "XVariable" as a binding of X, colors as brushes, sources
        /// as text, images and bindings, scripts as event triggers, appearances by their members).
        /// </summary>
        void SetValue(Data.ElementBase element, string name, object value, PropertyInfo legacyProperty)
        {
            if (value == null)
                return;

            if (ScriptEvents.Contains(name))
            {
                if (value is string script && script.Length > 0)
                    element.AddEventTrigger(name, new Data.ScriptAction() { Script = script });
                return;
            }

            switch (value)
            {
                case Legacy.TextSourceProperty text:
                    SetText(element, name, text.Value);
                    return;
                case Legacy.ImageSourceProperty image:
                    SetImage(element, name, image.Value);
                    return;
                case Legacy.ThemeColorProperty color:
                    value = ConvertColor(color.Value);
                    break;
                case Legacy.OnOffStatesProperty _:
                case Legacy.VisibilityProperty _:
                    return;
            }

            if (value.GetType().Name.EndsWith("Appearance") || value.GetType().Name.EndsWith("AppearanceProperty"))
            {
                foreach (var property in value.GetType().GetProperties())
                    SetValue(element, property.Name, property.GetValue(value), property);
                return;
            }

            if (name.EndsWith("Variable") && value is string path && path.Length > 0)
            {
                name = name.Substring(0, name.Length - "Variable".Length);
                value = path.CreateBinding();
            }

            if (RenamedProperties.TryGetValue(name, out var renamed))
                name = renamed;

            var target = element.GetType().GetProperty(name);

            if (target == null || !target.CanWrite)
                return;

            var defaultValue = legacyProperty?.GetCustomAttribute<DefaultValueAttribute>()?.Value;

            if (value is double number)
            {
                if (double.IsNaN(number) || number == 0 || Equals(value, defaultValue))
                    return;
                if (ScaledSizes.Contains(legacyProperty?.Name))
                    number = Scale(number, _scaleY);
                // Corner radii are whole numbers in the current format.
                if (name == "CornerRadius")
                    number = Math.Round(number);
                value = ToString(number);
            }
            else if (value is int integer && (integer < 0 || Equals(value, defaultValue)))
            {
                return;
            }
            else if (value is string text && ScaledSizes.Contains(legacyProperty?.Name))
            {
                value = ConvertThickness(text);
            }
            else if (value is string thickness && (name == "Padding" || name.EndsWith("Margin")))
            {
                value = ConvertThickness(thickness);
            }

            if (target.PropertyType == typeof(string))
                target.SetValue(element, System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
            else if (target.PropertyType.IsEnum && Enum.TryParse(target.PropertyType, value.ToString(), out var enumValue))
                target.SetValue(element, enumValue);
            else if (target.PropertyType == typeof(int) && value is int)
                target.SetValue(element, value);
        }

        /// <summary>
        /// Plain text, "{Binding variable}", a format with arguments (multi binding), or a text per
        /// value of the variable (one trigger each).
        /// </summary>
        void SetText(Data.ElementBase element, string name, Legacy.TextSource source)
        {
            if (source == null)
                return;

            var property = element.GetType().GetProperty(name);

            if (property == null || property.PropertyType != typeof(string))
                return;

            if (source.TextArguments != null && source.TextArguments.Count > 0)
                element.GetType().GetProperty("MultiBinding" + name)?.SetValue(element, DataExtensions.CreateMultibinding(source.Text, source.TextArguments.Select(argument => argument.Variable).ToArray()));
            else if (!string.IsNullOrEmpty(source.TextVariable) && (source.TextSelector == null || source.TextSelector.Count == 0))
                property.SetValue(element, source.TextVariable.CreateBinding());
            else
                property.SetValue(element, source.Text);

            foreach (var item in source.TextSelector ?? new List<Legacy.TextSelectorItem>())
                element.AddDataTrigger(source.TextVariable, item.Value, false, new Data.Setter() { Property = name, Value = item.Text });
        }

        /// <summary>
        /// Legacy images are "Image"/"Source" (ImageElement) or "Image" (ImageButton): an image
        /// name, "{Binding variable}", or an image per value of the selector variable.
        /// </summary>
        void SetImage(Data.ElementBase element, string name, Legacy.ImageSource source)
        {
            if (source == null)
                return;

            if (element.GetType().GetProperty(name) == null)
                name = "Image";

            var property = element.GetType().GetProperty(name);

            if (property == null || property.PropertyType != typeof(string))
                return;

            property.SetValue(element, !string.IsNullOrEmpty(source.ImageVariable) ? source.ImageVariable.CreateBinding() : source.ImageName);

            foreach (var item in source.ImageSelector ?? new List<Legacy.ImageSelectorItem>())
                element.AddDataTrigger(source.ImageSelectorVariable, item.Value, false, new Data.Setter() { Property = name, Value = item.ImageName });
        }

        /// <summary>
        /// A custom color as is, a color variable as a binding, a theme color as a brush resource
        /// named like the auto-generated ones ("AccentBrush4" = accent at 0.4 opacity).
        /// </summary>
        string ConvertColor(Legacy.ThemeColor color)
        {
            if (color == null)
                return null;

            if (!string.IsNullOrEmpty(color.ColorVariable))
                return color.ColorVariable.CreateBinding();

            if (color.Theme == Legacy.ThemeColorType.Custom)
                return color.Custom;

            var opacity = (int)Math.Round(color.Opacity * 10);
            var key = color.Theme + "Brush" + (opacity < 10 ? opacity.ToString() : "");

            if (!_brushes.Any(brush => brush.Key == key))
            {
                _brushes.Add(new Data.SolidColorBrush()
                {
                    Key = key,
                    Color = AutoGenResources._ToColorResourceString(color.Theme),
                    Opacity = opacity / 10.0
                });
            }

            return AutoGenResources.GetStaticResource(key);
        }

        /// <summary>
        /// A browser of one room shows that room's group; one that filters by device type gets a
        /// group of its own holding the matching devices (of the room, or of the project). The
        /// tile size is the design size of the devices' tile page.
        /// </summary>
        void SetDevices(Data.DeviceBrowser browser, Legacy.DeviceBrowser legacy)
        {
            var types = (legacy.DeviceTypes ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            IEnumerable<Data.Device> devices = _devices;

            if (!string.IsNullOrEmpty(legacy.Room))
            {
                if (types.Length == 0)
                {
                    browser.DeviceGroup = legacy.Group;
                    browser.Group = legacy.Room;
                }

                devices = Data.Groups.GetGroup(legacy.Room)?.Devices.Select(device => device.Device).OfType<Data.Device>() ?? Enumerable.Empty<Data.Device>();
            }

            devices = devices.Where(device => types.Length == 0 || types.Contains(device.DeviceType, StringComparer.OrdinalIgnoreCase)).ToArray();

            if (browser.Group == null)
            {
                var group = new Data.Group()
                {
                    Name = NameGenerator.Generate(legacy.Name ?? legacy.DeviceTypes ?? "Devices", name => !_deviceGroups.Groups.Any(g => g.Name == name)),
                    Icon = Data.FontSymbol.WindowMinimize.ToString(),
                    Devices = new Data.ExtendedObservableCollection<Data.GroupDevice>()
                };

                group.DisplayName = group.Name;

                foreach (var device in devices)
                    group.Devices.Add(new Data.GroupDevice() { DeviceName = device.Name, Device = device });

                _deviceGroups.Groups.Add(group);
                browser.DeviceGroup = _deviceGroups.Name;
                browser.Group = group.Name;
            }

            var tileSize = devices.Where(device => device.TileTemplate != null && _tileSizes.ContainsKey(device.TileTemplate)).Select(device => _tileSizes[device.TileTemplate]).FirstOrDefault();

            if (tileSize != null && tileSize.Item1 > 0 && tileSize.Item2 > 0)
            {
                browser.TileWidth = ToString(tileSize.Item1);
                browser.TileHeight = ToString(tileSize.Item2);
            }
        }
    }
}
