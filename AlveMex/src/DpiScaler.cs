/*
 * Rescales a page's design-time layout values to the current screen density by multiplying each
 * value by the DPI over 96 and rounding to one decimal. ScaleContentPage starts the pass at the
 * page content. ScaleControl picks a per-type Convert overload from the runtime type name;
 * container overloads recurse into their child items, and then the element's own width, height and
 * margin are scaled. Most values are stored as strings, so helpers parse, scale and format them
 * again. Font sizes, borders, thickness parts and absolute grid lengths all go through
 * ConvertDouble, which uses the vertical DPI only.
 */
using System;
using System.Globalization;
using AlveMex.App;
using AlveMex.Data;

internal sealed class DpiScaler
{
    /// <summary>
    /// Horizontal dots per inch, set only in the constructor; 96 means horizontal scaling changes
    /// values only by rounding.
    /// </summary>
    double horizontalDpi;
    /// <summary>
    /// Vertical dots per inch; ConvertDouble also uses it for font sizes, borders, thickness parts
    /// and grid lengths, not just heights.
    /// </summary>
    double verticalDpi;

    public DpiScaler()
    {
        // On WPF both DPI values stay at 96, so every scale factor is 1 and values change only by
        // rounding to one decimal.
        if (Xamarin.Forms.Device.RuntimePlatform == "WPF")
        {
            var designProfile = DesignerSettings.Current.DesignProfile;

            this.horizontalDpi = 96;
            this.verticalDpi = 96;
        }
        else
        {
            // Other platforms ask the app manager for the real DPI; at 144 DPI a design value of
            // 100 becomes 150.
            this.horizontalDpi = AlveMex.App.App.Current.Manager.GetDpiX();
            this.verticalDpi = AlveMex.App.App.Current.Manager.GetDpiY();
        }
    }

    #region Controls

    /// <summary>
    /// The content tree is scaled first; then the page padding is scaled as a thickness, with all
    /// four sides using the vertical factor.
    /// </summary>
    public void ScaleContentPage(AlveMexContentPage page)
    {
        this.ScaleControl(page.Content);

        page.Padding = this.ConvertThickness(page.Padding);
    }

    /// <summary>
    /// Dispatch compares the simple runtime type name, so a subclass with another name matches no
    /// case and gets only the common size and margin scaling below. The "Icon" and "Image" cases
    /// match literal names and cast to IconElement and ImageElement. Unmatched types skip the
    /// switch without error.
    /// </summary>
    public void ScaleControl(BaseControl1 element)
    {
        switch (element.GetType().Name)
        {
            case nameof(Button):
                this.Convert((Button)element);
                break;
            case "Icon":
                this.Convert((IconElement)element);
                break;
            case nameof(Canvas):
                this.Convert((Canvas)element);
                break;
            case nameof(Grid):
                this.Convert((Grid)element);
                break;
            case nameof(StackPanel):
                this.Convert((StackPanel)element);
                break;
            case nameof(WrapPanel):
                this.Convert((WrapPanel)element);
                break;
            case nameof(ComboBox):
                this.Convert((ComboBox)element);
                break;
            case nameof(GridView):
                this.Convert((GridView)element);
                break;
            case nameof(ImageButton):
                this.Convert((ImageButton)element);
                break;
            case "Image":
                this.Convert((ImageElement)element);
                break;
            case nameof(Label):
                this.Convert((Label)element);
                break;
            case nameof(DigitalClock):
                this.Convert((DigitalClock)element);
                break;
            case nameof(MediaBrowser):
                this.Convert((MediaBrowser)element);
                break;
            case nameof(MediaElement):
                this.Convert((MediaElement)element);
                break;
            case nameof(Rectangle):
                this.Convert((Rectangle)element);
                break;
            case nameof(Ellipse):
                this.Convert((Ellipse)element);
                break;
            case nameof(ColorWheel):
                this.Convert((ColorWheel)element);
                break;
            case nameof(ColorPicker):
                this.Convert((ColorPicker)element);
                break;
            case nameof(ColorTemperaturePicker):
                this.Convert((ColorTemperaturePicker)element);
                break;
            case nameof(Slider):
                this.Convert((Slider)element);
                break;
            case nameof(ToggleSwitch):
                this.Convert((ToggleSwitch)element);
                break;
            case nameof(TextBox):
                this.Convert((TextBox)element);
                break;
            case nameof(WebImage):
                this.Convert((WebImage)element);
                break;
            case nameof(WebBrowser):
                this.Convert((WebBrowser)element);
                break;
            case nameof(PageBrowser):
                this.Convert((PageBrowser)element);
                break;
            case nameof(DeviceBrowser):
                this.Convert((DeviceBrowser)element);
                break;
            case nameof(RadioButton):
                this.Convert((RadioButton)element);
                break;
        }

        // Every element, matched or not, has its width scaled horizontally, its height vertically
        // and its margin as a thickness; this runs after any child recursion in the switch.
        element.Width = this.ScaleHorizontalString(element.Width);
        element.Height = this.ScaleVerticalString(element.Height);
        element.Margin = this.ConvertThickness(element.Margin);
    }

    void Convert(IconElement element)
    {
        element.IconSize = this.ConvertDouble(element.IconSize);
    }

    void Convert(Button element)
    {
        // Icon size, border values and font values are scaled, including trigger setters that
        // change border or font size.
        element.IconSize = this.ConvertDouble(element.IconSize);

        this.Convert((IBorderControl)element);
        this.Convert((IFontControl)element);
    }

    void Convert(Grid element)
    {
        // Row and column definitions are optional, so each collection is checked before it is
        // scaled.
        if (element.RowDefinitions != null)
        {
            foreach (var item in element.RowDefinitions)
            {
                // ConvertGridLength leaves "Auto" and star lengths as they are and scales only
                // absolute lengths.
                item.Height = this.ConvertGridLength(item.Height);
            }
        }

        if (element.ColumnDefinitions != null)
        {
            foreach (var item in element.ColumnDefinitions)
            {
                item.Width = this.ConvertGridLength(item.Width);
            }
        }

        foreach (BaseControl1 item in element.Items)
        {
            this.ScaleControl(item);
        }
    }

    void Convert(WrapPanel element)
    {
        // Item width uses the horizontal factor and item height the vertical one; children are
        // then scaled recursively.
        element.ItemWidth = this.ScaleHorizontalString(element.ItemWidth);
        element.ItemHeight = this.ScaleVerticalString(element.ItemHeight);


        foreach (BaseControl1 item in element.Items)
        {
            this.ScaleControl(item);
        }
    }

    void Convert(StackPanel element)
    {
        foreach (BaseControl1 item in element.Items)
        {
            this.ScaleControl(item);
        }
    }

    void Convert(Canvas element)
    {
        // Each child is scaled first, and then its canvas position, so placement stays in
        // proportion to the scaled sizes; at 144 DPI a Left of 50 becomes 75.
        foreach (BaseControl1 item in element.Items)
        {
            this.ScaleControl(item);

            item.Left = ScaleHorizontal(item.Left);
            item.Top = ScaleVertical(item.Top);
        }
    }

    void Convert(ComboBox element)
    {
        this.Convert((BaseSelector)element);
    }

    void Convert(GridView element)
    {
        // GridView scales its item width and spacings here, then gets the shared selector scaling.
        element.ItemWidth = this.ScaleHorizontalString(element.ItemWidth);
        element.HorizontalSpacing = this.ScaleHorizontalString(element.HorizontalSpacing);
        element.VerticalSpacing = this.ScaleVerticalString(element.VerticalSpacing);

        this.Convert((BaseSelector)element);
    }

    /// <summary>
    /// ComboBox and GridView both use this overload: icon spacing, item padding and item height use
    /// the vertical factor, and then border and font values are scaled.
    /// </summary>
    void Convert(BaseSelector element)
    {
        element.IconSpacing = this.ScaleVertical(element.IconSpacing);
        element.ItemPadding = this.ConvertThickness(element.ItemPadding);
        element.ItemHeight = this.ScaleVerticalString(element.ItemHeight);

        this.Convert((IBorderControl)element);
        this.Convert((IFontControl)element);
    }

    void Convert(MediaBrowser element)
    {
        // MediaBrowser gets the same set of scaled properties as GridView plus the selector
        // overload, written out here directly.
        element.ItemWidth = this.ScaleHorizontalString(element.ItemWidth);
        element.HorizontalSpacing = this.ScaleHorizontalString(element.HorizontalSpacing);
        element.VerticalSpacing = this.ScaleVerticalString(element.VerticalSpacing);
        element.IconSpacing = this.ScaleVertical(element.IconSpacing);
        element.ItemPadding = this.ConvertThickness(element.ItemPadding);
        element.ItemHeight = this.ScaleVerticalString(element.ItemHeight);

        this.Convert((IBorderControl)element);
        this.Convert((IFontControl)element);
    }

    /// <summary>
    /// The empty overloads leave these types with only the common width, height and margin scaling
    /// done in ScaleControl.
    /// </summary>
    void Convert(ImageElement element)
    {
    }

    void Convert(ImageButton element)
    {
        this.Convert((IBorderControl)element);

        // The image button scales its border values and its inner padding, but not any font.
        element.Padding = this.ConvertThickness(element.Padding);
    }

    void Convert(RadioButton element)
    {
        this.Convert((IFontControl)element);
    }

    void Convert(Label element)
    {
        this.Convert((IFontControl)element);
    }

    void Convert(DigitalClock element)
    {
        this.Convert((IFontControl)element);
    }
    void Convert(Rectangle element)
    {
        this.Convert((Shape)element);
    }
    void Convert(Ellipse element)
    {
        this.Convert((Shape)element);
    }

    void Convert(Shape element)
    {
        // A null shape is skipped rather than dereferenced.
        if (element != null)
        {
            element.StrokeThickness = this.ConvertDouble(element.StrokeThickness);
        }
    }

    /// <summary>
    /// The font size and any SettersTrigger setter whose Property is "FontSize" are scaled, so
    /// sizes that depend on state match the base size; other trigger kinds are left alone.
    /// </summary>
    void Convert(IFontControl element)
    {
        element.FontSize = this.ConvertDouble(element.FontSize);

        foreach (var trigger in element.Triggers)
        {
            if (trigger is SettersTrigger setterTrigger)
            {
                foreach (var setter in setterTrigger.Setters)
                {
                    if (setter.Property == nameof(Label.FontSize))
                    {
                        setter.Value = this.ConvertDouble(setter.Value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Border thickness and corner radius are scaled, as are trigger setters named
    /// "BorderThickness" or "BorderRadius"; setters with other names keep their design values.
    /// </summary>
    void Convert(IBorderControl element)
    {
        element.BorderThickness = this.ConvertDouble(element.BorderThickness);
        element.CornerRadius = this.ConvertDouble(element.CornerRadius);

        foreach (var trigger in element.Triggers)
        {
            if (trigger is SettersTrigger setterTrigger)
            {
                foreach (var setter in setterTrigger.Setters)
                {
                    if (setter.Property == nameof(IBorderControl.BorderThickness)
                        || setter.Property == "BorderRadius")
                    {
                        setter.Value = this.ConvertDouble(setter.Value);
                    }
                }
            }
        }
    }

    void Convert(ColorWheel element)
    {
    }

    void Convert(ColorPicker element)
    {
    }

    void Convert(ColorTemperaturePicker element)
    {
    }

    void Convert(Slider element)
    {
        element.ThumbSize = this.ScaleVerticalString(element.ThumbSize);
    }

    void Convert(TextBox element)
    {
    }

    void Convert(ToggleSwitch element)
    {
    }

    void Convert(WebBrowser element)
    {

    }

    void Convert(DeviceBrowser element)
    {

    }

    void Convert(PageBrowser element)
    {

    }

    void Convert(WebImage element)
    {

    }

    void Convert(MediaElement element)
    {
    }

    /// <summary>
    /// Font size is scaled only when present; border thickness and radius are handled as thickness
    /// strings, which pass through unchanged when null or empty.
    /// </summary>
    void Convert(AppearanceBase appearance)
    {
        if (appearance != null)
        {
            if (appearance.FontSize != null)
            {
                appearance.FontSize = this.ConvertDouble(appearance.FontSize);
            }
            appearance.BorderThickness = this.ConvertThickness(appearance.BorderThickness);
            appearance.BorderRadius = this.ConvertThickness(appearance.BorderRadius);
        }
    }

    /// <summary>
    /// A single value is repeated to four sides, and two values alternate as "a,b,a,b"; at 144 DPI
    /// "4,8" becomes "6,12,6,12". Null or empty input is returned unchanged.
    /// </summary>
    string ConvertThickness(string source)
    {
        if (!string.IsNullOrEmpty(source))
        {
            var parts = source.ToString().Split(',');

            if (parts.Length == 1)
            {
                parts = new[] { parts[0], parts[0], parts[0], parts[0] };
            }
            else if (parts.Length == 2)
            {
                parts = new[] { parts[0], parts[1], parts[0], parts[1] };
            }

            var converted = new string[4];

            for (int i = 0; i < 4; i++)
            {
                converted[i] = this.ConvertDouble(parts[i]);
            }

            // The four scaled parts are joined with commas and no spaces.
            return string.Join(",", converted);
        }

        return source;
    }

    #endregion Controls

    /// <summary>
    /// Design values assume 96 DPI; at 120 DPI, 10 becomes 12.5. Math.Round defaults to banker's
    /// rounding at midpoints.
    /// </summary>
    public double ScaleVertical(double designValue)
    {
        var result = Math.Round(designValue * this.verticalDpi / 96, 1);

        return result;
    }

    public double ScaleHorizontal(double designValue)
    {
        var result = Math.Round(designValue * this.horizontalDpi / 96, 1);

        return result;
    }

    /// <summary>
    /// Parsing and formatting go through XamlConverters, so the handling of empty or bad input is
    /// whatever those converters do.
    /// </summary>
    public string ScaleVerticalString(string designValue)
    {
        var result = Math.Round(XamlConverters.ConvertStringToDouble(designValue) * this.verticalDpi / 96, 1);
        var stringResult = XamlConverters.ConvertDoubleToString(result);

        return stringResult;
    }

    public string ScaleHorizontalString(string designValue)
    {
        var result = Math.Round(XamlConverters.ConvertStringToDouble(designValue) * this.horizontalDpi / 96, 1);
        var stringResult = XamlConverters.ConvertDoubleToString(result);

        return stringResult;
    }

    /// <summary>
    /// Parsing uses the invariant culture and formats with a "." separator, so the output is the
    /// same in any culture. A non-empty string that won't parse becomes "0", and null or empty
    /// input returns null. The vertical factor is always used.
    /// </summary>
    string ConvertDouble(string designValue)
    {
        if (!string.IsNullOrEmpty(designValue))
        {
            if (double.TryParse(designValue, NumberStyles.Number, CultureInfo.InvariantCulture, out double d))
            {
                var result = this.ScaleVertical(d);

                return result.ToString(new NumberFormatInfo { NumberDecimalSeparator = "." });
            }

            return "0";
        }

        return null;
    }

    /// <summary>
    /// "Auto" and any star value such as "2*" pass through unchanged; "40" at 144 DPI becomes "60".
    /// </summary>
    string ConvertGridLength(string source)
    {
        if (!string.IsNullOrEmpty(source))
        {
            if (source != "Auto" && !source.Contains("*"))
            {
                return this.ConvertDouble(source);
            }
        }

        return source;
    }
}
