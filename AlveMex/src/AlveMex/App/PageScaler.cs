/*
 * Scales a page's layout values from 96-dpi design units to the device's pixel density by walking
 * its control tree. Scale on a page scales the content control and then the page padding. Scale on
 * a control runs a control-specific step chosen by type name, which for containers recurses into
 * every child, and then scales the control's own width, height and margin. Sizes are stored as
 * text, so each value is parsed, multiplied by dpi/96, rounded to one decimal and written back in
 * place. The two densities are read once in the constructor and used by every call, so one
 * instance can serve many pages.
 */
using System;
using AlveMex.Data;
using System.Globalization;
using System.Linq;

namespace AlveMex.App
{
    class PageScaler
    {
        /// <summary>
        /// Horizontal density in dots per inch. 96 is the reference, so widths are multiplied by
        /// _dpiX / 96; for example, 144 dpi gives a factor of 1.5.
        /// </summary>
        private double _dpiX;
        /// <summary>
        /// Vertical density. Besides heights, it drives every value that goes through
        /// GetScaledString, such as font sizes, stroke and border thicknesses and corner radii.
        /// </summary>
        private double _dpiY;

        public PageScaler()
        {
            // On the WPF runtime both densities are fixed at 96. That makes every factor 1, so
            // values keep their design sizes apart from rounding to one decimal.
            if (Xamarin.Forms.Device.RuntimePlatform == "WPF")
            {
                var d = DesignerSettings.Current.DesignProfile;
                _dpiX = 96;
                _dpiY = 96;
            }
            else
            {
                // Other platforms ask the application's manager for the real densities.
                _dpiX = App.Current.Manager.GetDpiX();
                _dpiY = App.Current.Manager.GetDpiY();
            }
        }



        /// <summary>
        /// Edits the page's values in place. Calling it a second time on the same page multiplies
        /// every value by the factor again.
        /// </summary>
        public void Scale(AlveMexContentPage value)
        {
            // The content tree is scaled first, then the page's own padding as a thickness.
            Scale(value.Content);
            value.Padding = GetScaledThickness(value.Padding);
        }

        /// <summary>
        /// The switch matches the runtime type name, not the type, so a subclass of a listed
        /// control gets no control-specific scaling. It still has its width, height and margin
        /// scaled below.
        /// </summary>
        public void Scale(BaseControl1 value)
        {
            switch (value.GetType().Name)
            {
                case nameof(Button):
                    ScaleControl((Button)value);
                    break;
                case nameof(IconElement):
                    ScaleControl((IconElement)value);
                    break;
                case nameof(Canvas):
                    ScaleControl((Canvas)value);
                    break;
                case nameof(Grid):
                    ScaleControl((Grid)value);
                    break;
                case nameof(StackPanel):
                    ScaleControl((StackPanel)value);
                    break;
                case nameof(WrapPanel):
                    ScaleControl((WrapPanel)value);
                    break;
                case nameof(ComboBox):
                    ScaleControl((ComboBox)value);
                    break;
                case nameof(GridView):
                    ScaleControl((GridView)value);
                    break;
                case nameof(ImageButton):
                    ScaleControl((ImageButton)value);
                    break;
                case nameof(ImageElement):
                    ScaleControl((ImageElement)value);
                    break;                
                case nameof(Label):
                    ScaleControl((Label)value);
                    break;
                case nameof(DigitalClock):
                    ScaleControl((DigitalClock)value);
                    break;
                case nameof(MediaBrowser):
                    ScaleControl((MediaBrowser)value);
                    break;
                case nameof(MediaElement):
                    ScaleControl((MediaElement)value);
                    break;
                case nameof(AlveMex.Data.Rectangle):
                    ScaleControl((AlveMex.Data.Rectangle)value);
                    break;
                case nameof(AlveMex.Data.Ellipse):
                    ScaleControl((AlveMex.Data.Ellipse)value);
                    break;
                case nameof(AlveMex.Data.ColorWheel):
                    ScaleControl((AlveMex.Data.ColorWheel)value);
                    break;
                case nameof(AlveMex.Data.ColorPicker):
                    ScaleControl((AlveMex.Data.ColorPicker)value);
                    break;
                case nameof(AlveMex.Data.ColorTemperaturePicker):
                    ScaleControl((AlveMex.Data.ColorTemperaturePicker)value);
                    break;
                case nameof(AlveMex.Data.Slider):
                    ScaleControl((AlveMex.Data.Slider)value);
                    break;
                case nameof(AlveMex.Data.ToggleSwitch):
                    ScaleControl((AlveMex.Data.ToggleSwitch)value);
                    break;
                case nameof(AlveMex.Data.TextBox):
                    ScaleControl((AlveMex.Data.TextBox)value);
                    break;
                case nameof(WebImage):
                    ScaleControl((WebImage)value);
                    break;
                case nameof(WebBrowser):
                    ScaleControl((WebBrowser)value);
                    break;
                case nameof(PageBrowser):
                    ScaleControl((PageBrowser)value);
                    break;
                case nameof(DeviceBrowser):
                    ScaleControl((DeviceBrowser)value);
                    break;
                case nameof(RadioButton):
                    ScaleControl((RadioButton)value);
                    break;
            }
            // Runs for every control after the specific step, whether or not a case matched. Width
            // uses the horizontal factor and height the vertical one, and the text goes through
            // XamlConverters both ways.
            value.Width = GetScaledWidthString(value.Width);
            value.Height = GetScaledHeightString(value.Height);
            value.Margin = GetScaledThickness(value.Margin);
        }

        private void ScaleControl(IconElement button)
        {
            // Icon elements scale only their icon size, which uses the vertical factor like every
            // single number here.
            button.IconSize = GetScaledString(button.IconSize);
        }

        private void ScaleControl(Button button)
        {
            // The icon size is scaled here. Border and font values are scaled by the helpers
            // shared with other controls through the border and font interfaces.
            button.IconSize = GetScaledString(button.IconSize);
            ScaleControlWithBorder(button);
            ScaleControlWithText(button);
        }

        /// <summary>
        /// Fixed row heights and column widths are scaled, while "Auto" and star sizes keep their
        /// meaning. Each child then goes through the public Scale, so nested containers recurse.
        /// </summary>
        private void ScaleControl(Grid value)
        {
            // A grid may have no definition lists, so each list is checked for null before it is
            // walked.
            if (value.RowDefinitions != null)
            {
                foreach (var rowDefinition in value.RowDefinitions)
                {
                    rowDefinition.Height = GetScaledGridLength(rowDefinition.Height);
                }
            }
            if (value.ColumnDefinitions != null)
            {
                foreach (var columnDefinition in value.ColumnDefinitions)
                {
                    columnDefinition.Width = GetScaledGridLength(columnDefinition.Width);
                }
            }
            foreach (var child in value.Items)
            {
                Scale(child);
            }
        }

        private void ScaleControl(WrapPanel value)
        {
            // Item width takes the horizontal factor and item height the vertical one. For
            // example, 200 by 100 at 120 dpi on both axes becomes 250 by 125.
            value.ItemWidth = GetScaledWidthString(value.ItemWidth);
            value.ItemHeight = GetScaledHeightString(value.ItemHeight);
            foreach (var child in value.Items)
            {
                Scale(child);
            }
        }

        private void ScaleControl(StackPanel value)
        {
            foreach (var child in value.Items)
            {
                Scale(child);
            }
        }

        /// <summary>
        /// A canvas places children by Left and Top. After each child's own size is scaled, its
        /// offsets are scaled too, Left with the horizontal factor and Top with the vertical one,
        /// so positions stay in proportion to the scaled sizes.
        /// </summary>
        private void ScaleControl(Canvas value)
        {
            foreach (var child in value.Items)
            {
                Scale(child);
                child.Left = GetScaledWidth(child.Left);
                child.Top = GetScaledHeight(child.Top);
            }
        }

        private void ScaleControl(ComboBox value)
        {
            // A combo box has no values of its own beyond the ones it shares with GridView in
            // ScaleSelector.
            ScaleSelector(value);
        }

        private void ScaleControl(GridView value)
        {
            // Item width and horizontal spacing follow the horizontal factor, and vertical spacing
            // follows the vertical one. The remaining item values are done by ScaleSelector.
            value.ItemWidth = GetScaledWidthString(value.ItemWidth);
            value.HorizontalSpacing = GetScaledWidthString(value.HorizontalSpacing);
            value.VerticalSpacing = GetScaledHeightString(value.VerticalSpacing);
            ScaleSelector(value);
        }

        private void ScaleSelector(BaseSelector value)
        {
            // Icon spacing and item padding are thickness strings, so each of their parts is
            // scaled through GetScaledThickness.
            value.IconSpacing = GetScaledThickness(value.IconSpacing);
            value.ItemPadding = GetScaledThickness(value.ItemPadding);
            value.ItemHeight = GetScaledHeightString(value.ItemHeight);
            ScaleControlWithBorder(value);
            ScaleControlWithText(value);
        }

        private void ScaleControl(MediaBrowser value)
        {
            // Repeats the GridView and selector steps directly on this control.
            value.ItemWidth = GetScaledWidthString(value.ItemWidth);
            value.HorizontalSpacing = GetScaledWidthString(value.HorizontalSpacing);
            value.VerticalSpacing = GetScaledHeightString(value.VerticalSpacing);
            value.IconSpacing = GetScaledThickness(value.IconSpacing);
            value.ItemPadding = GetScaledThickness(value.ItemPadding);
            value.ItemHeight = GetScaledHeightString(value.ItemHeight);
            ScaleControlWithBorder(value);
            ScaleControlWithText(value);
        }

        /// <summary>
        /// This and the other empty overloads add no control-specific step. Those controls get only
        /// the width, height and margin scaling in Scale.
        /// </summary>
        private void ScaleControl(ImageElement value)
        {
        }

        private void ScaleControl(ImageButton value)
        {
            ScaleControlWithBorder(value);
            // Besides the border values, the image button's padding is scaled as a thickness.
            value.Padding = GetScaledThickness(value.Padding);
        }

        private void ScaleControl(RadioButton value)
        {
            ScaleControlWithText(value);
        }

        private void ScaleControl(Label value)
        {
            ScaleControlWithText(value);
        }

        private void ScaleControl(DigitalClock value)
        {
            ScaleControlWithText(value);
        }

        private void ScaleControl(AlveMex.Data.Rectangle value)
        {
            ScaleShape(value);
        }

        private void ScaleControl(AlveMex.Data.Ellipse value)
        {
            ScaleShape(value);
        }

        private void ScaleShape(AlveMex.Data.Shape appearanceProperty)
        {
            // A null shape is skipped. For a shape only the stroke thickness is scaled.
            if (appearanceProperty != null)
            {
                appearanceProperty.StrokeThickness = GetScaledString(appearanceProperty.StrokeThickness);
            }
        }

        private void ScaleControlWithText(IFontControl controlWithText)
        {
            // The base font size is scaled, and so is every "FontSize" setter in the control's
            // setter triggers, so a state change doesn't bring back the unscaled size. Other
            // trigger kinds and setters are left as they are.
            controlWithText.FontSize = GetScaledString(controlWithText.FontSize);
            foreach (var trigger in controlWithText.Triggers)
            {
                if (trigger is SettersTrigger)
                {
                    foreach (var setter in ((SettersTrigger)trigger).Setters)
                    {
                        if (setter.Property == "FontSize")
                        {
                            setter.Value = GetScaledString(setter.Value);
                        }
                    }
                }
            }           
        }

        private void ScaleControlWithBorder(IBorderControl controlWithBorder)
        {
            // Border thickness and corner radius are scaled as single numbers. In setter triggers,
            // setters named "BorderThickness" or "BorderRadius" are scaled the same way.
            controlWithBorder.BorderThickness = GetScaledString(controlWithBorder.BorderThickness);
            controlWithBorder.CornerRadius = GetScaledString(controlWithBorder.CornerRadius);
            foreach(var trigger in controlWithBorder.Triggers)
            {
                if(trigger is SettersTrigger)
                {
                    foreach(var setter in ((SettersTrigger)trigger).Setters)
                    {
                        if(setter.Property == "BorderThickness" || setter.Property == "BorderRadius")
                        {
                            setter.Value = GetScaledString(setter.Value);
                        }
                    }
                }
            }
        }
     
        private void ScaleControl(AlveMex.Data.ColorWheel value)
        {
        }

        private void ScaleControl(AlveMex.Data.ColorPicker value)
        {
        }

        private void ScaleControl(AlveMex.Data.ColorTemperaturePicker value)
        {
        }

        private void ScaleControl(AlveMex.Data.Slider value)
        {
            value.ThumbSize = GetScaledHeightString(value.ThumbSize);
        }

        private void ScaleControl(AlveMex.Data.TextBox value)
        {
        }

        private void ScaleControl(AlveMex.Data.ToggleSwitch value)
        {
        }

        private void ScaleControl(WebBrowser value)
        {
        }

        private void ScaleControl(DeviceBrowser value)
        {
        }

        private void ScaleControl(PageBrowser value)
        {
        }

        private void ScaleControl(WebImage value)
        {
        }

        private void ScaleControl(MediaElement value)
        {
        }

        private void ScaleAppearance(AppearanceBase appearanceProperty)
        {
            if (appearanceProperty != null)
            {
                if (appearanceProperty.FontSize!= null)
                {
                    appearanceProperty.FontSize = GetScaledString(appearanceProperty.FontSize);
                }
                appearanceProperty.BorderThickness = GetScaledHeight(appearanceProperty.BorderThickness);
                appearanceProperty.BorderRadius = GetScaledHeight(appearanceProperty.BorderRadius);
            }
        }

        /// <summary>
        /// Expands the short thickness forms to four parts before scaling: "4" becomes "4,4,4,4"
        /// and "4,8" becomes "4,8,4,8". Every part goes through GetScaledString and so uses the
        /// vertical factor; at 192 dpi "4,8" yields "8,16,8,16". Null or empty text is returned
        /// unchanged.
        /// </summary>
        private string GetScaledThickness(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                var items = value.Split(',');
                if(items.Length == 1)
                {
                    items = new string[4] { items[0], items[0], items[0], items[0] };
                }
                else if(items.Length == 2)
                {
                    items = new string[4] { items[0], items[1], items[0], items[1] };
                }
                // Only the first four parts are used, so a longer list keeps only its first four
                // values.
                string[] result = new string[4];
                for(int i = 0; i<4;i++)
                {
                    result[i] = GetScaledString(items[i]);
                }
                return string.Join(",", result);
            }
            return value;
        }

        /// <summary>
        /// Multiplies by the vertical factor and rounds to one decimal, so 10 at 120 dpi gives
        /// 12.5. Math.Round by default sends a midpoint to the even digit.
        /// </summary>
        public double GetScaledHeight(double height)
        {
            return Math.Round((height * _dpiY / 96), 1);
        }

        /// <summary>
        /// Works like GetScaledHeight but with the horizontal factor; for example, 100 at 144 dpi
        /// gives 150.
        /// </summary>
        public double GetScaledWidth(double width)
        {
            return Math.Round((width * _dpiX / 96), 1);
        }

        public string GetScaledHeightString(string height)
        {
            // Parses the text with XamlConverters, scales it by the vertical factor, rounds it and
            // formats it back to text.
            return XamlConverters.ConvertDoubleToString(Math.Round(XamlConverters.ConvertStringToDouble(height) * _dpiY / 96, 1));
        }

        public string GetScaledWidthString(string width)
        {
            return XamlConverters.ConvertDoubleToString(Math.Round(XamlConverters.ConvertStringToDouble(width) * _dpiX / 96, 1));
        }

        /// <summary>
        /// Parses with the invariant culture and formats with "." as the separator, so "12.5" reads
        /// and writes the same on any device locale. Null or empty input gives null, and text that
        /// isn't a number gives "0". The factor is always the vertical one, so "12" at 144 dpi
        /// returns "18".
        /// </summary>
        private string GetScaledString(string size)
        {
            if (!string.IsNullOrEmpty(size))
            {
                double sizeAsDouble;
                if (Double.TryParse(size, 
                    NumberStyles.Number, 
                    CultureInfo.InvariantCulture, out sizeAsDouble))
                {
                    double newSize = GetScaledHeight((double)sizeAsDouble);
                    return newSize.ToString(new NumberFormatInfo() { NumberDecimalSeparator = "." });
                }
                return "0";
            }
            return null;
        }

        private string GetScaledGridLength(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // "Auto" and any star size such as "2*" pass through unchanged. A fixed size like
                // "40" is scaled and gives "60" at 144 dpi.
                if(value != "Auto" && !value.Contains("*"))
                {
                    return GetScaledString(value);
                }
            }
            return value;
        }
    }
}
