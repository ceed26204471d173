/*
 * Holds property names used as string keys, one constant for each property. Nearly every value
 * equals its constant's own name: most are built with nameof, and the block at the end spells the
 * same text out as literals. TextAlignment is the only exception. Because every member is const,
 * each value is compiled into the code that uses it.
 */
namespace AlveMex.App
{
    static class PropertyNames
    {
        /// <summary>
        /// nameof yields only the identifier's text, so each of these values is exactly the
        /// constant's name, and renaming a constant with a refactoring tool changes its string as
        /// well.
        /// </summary>
        public const string Width = nameof(Width);
        public const string Height = nameof(Height);
        public const string Margin = nameof(Margin);

        public const string Rotation = nameof(Rotation);

        public const string IsVisible = nameof(IsVisible);
        public const string IsHitTestVisible = nameof(IsHitTestVisible);

        public const string IsChecked = nameof(IsChecked);

        public const string Background = nameof(Background);
        public const string Border = nameof(Border);
        public const string Foreground = nameof(Foreground);
        public const string FontSize = nameof(FontSize);
        public const string FontFamily = nameof(FontFamily);
        public const string FontWeight = nameof(FontWeight);
        public const string FontStyle = nameof(FontStyle);
        public const string BorderThickness = nameof(BorderThickness);
        public const string CornerRadius = nameof(CornerRadius);

        public const string Opacity = nameof(Opacity);

        public const string IsEnabled = nameof(IsEnabled);

        public const string GroupName = nameof(GroupName);

        public const string Text = nameof(Text);
        public const string Title = nameof(Title);
        public const string Keyboard = nameof(Keyboard);

        public const string SelectedItem = nameof(SelectedItem);

        public const string CanGoBack = nameof(CanGoBack);

        public const string IsSelected = nameof(IsSelected);

        public const string HorizontalAlignment = nameof(HorizontalAlignment);
        public const string VerticalAlignment = nameof(VerticalAlignment);
        public const string TextWrapping = nameof(TextWrapping);
        public const string TextTrimming = nameof(TextTrimming);
        public const string TextDecorations = nameof(TextDecorations);
        public const string Page = nameof(Page);
        public const string Value = nameof(Value);
        public const string Minimum = nameof(Minimum);
        public const string Maximum = nameof(Maximum);
        public const string Format = nameof(Format);
        public const string ThumbSize = nameof(ThumbSize);

        public const string Orientation = nameof(Orientation);
        public const string ItemWidth = nameof(ItemWidth);
        public const string ItemHeight = nameof(ItemHeight);
        public const string HorizontalScrollBarVisibility = nameof(HorizontalScrollBarVisibility);
        public const string VerticalScrollBarVisibility = nameof(VerticalScrollBarVisibility);

        public const string Fill = nameof(Fill);
        public const string Stroke = nameof(Stroke);
        public const string StrokeThickness = nameof(StrokeThickness);

        public const string Url = nameof(Url);
        public const string Html = nameof(Html);

        public const string Image = nameof(Image);
        public const string Source = nameof(Source);
        public const string Stretch = nameof(Stretch);

        public const string IsPressed = nameof(IsPressed);
        /// <summary>
        /// ButtonType also names an enum in this namespace, but nameof takes only the identifier
        /// text and not what it binds to, so the value is "ButtonType" either way.
        /// </summary>
        public const string ButtonType = nameof(ButtonType);
        public const string Padding = nameof(Padding);
        public const string RepeatInterval = nameof(RepeatInterval);

        public const string PlaybackState = nameof(PlaybackState);
        public const string AreTransportControlsEnabled = nameof(AreTransportControlsEnabled);
        public const string AutoPlay = nameof(AutoPlay);
        public const string IsMuted = nameof(IsMuted);

        /// <summary>
        /// This is the one value that differs from its constant's name: it holds
        /// "HorizontalTextAlignment", the name Xamarin.Forms gives the text alignment property of
        /// Label and Entry, so any code keyed on TextAlignment gets that string and not
        /// "TextAlignment".
        /// </summary>
        public const string TextAlignment = "HorizontalTextAlignment";

        public const string Icon = nameof(Icon);
        public const string IconSize = nameof(IconSize);

        public const string HorizontalContentAlignment = nameof(HorizontalContentAlignment);
        public const string VerticalContentAlignment = nameof(VerticalContentAlignment);

        public const string Color = nameof(Color);
        public const string ColorTemperature = nameof(ColorTemperature);
        public const string ShowAsMonochrome = nameof(ShowAsMonochrome);

        public const string Group = nameof(Group);
        public const string DeviceGroup = nameof(DeviceGroup);
        public const string Device = nameof(Device);

        public const string BackgroundImage = nameof(BackgroundImage);

        public const string IsAppBarVisible = nameof(IsAppBarVisible);
        public const string IsStatusBarVisible = nameof(IsStatusBarVisible);
        public const string IsNavigationBarVisible = nameof(IsNavigationBarVisible);

        public const string IsSafeAreaEnabled = nameof(IsSafeAreaEnabled);

        /// <summary>
        /// From here on the values are string literals rather than nameof. Each still matches its
        /// name, but a rename would leave the old text in place, so name and value have to be kept
        /// in step by hand.
        /// </summary>
        public const string Columns = "Columns";
        public const string HorizontalSpacing = "HorizontalSpacing";
        public const string VerticalSpacing = "VerticalSpacing";
        public const string IconPosition = "IconPosition";
        public const string IconSpacing = "IconSpacing";
        public const string ItemPadding = "ItemPadding";

        /// <summary>
        /// The Item and SelectedItem keys mirror the top-level Background, Foreground, FontWeight,
        /// FontStyle, FontSize and FontFamily names. This gives six styling keys for ordinary items
        /// and six for the selected one.
        /// </summary>
        public const string ItemBackground = "ItemBackground";
        public const string ItemForeground = "ItemForeground";
        public const string ItemFontWeight = "ItemFontWeight";
        public const string ItemFontStyle = "ItemFontStyle";
        public const string ItemFontSize = "ItemFontSize";
        public const string ItemFontFamily = "ItemFontFamily";
        public const string SelectedItemBackground = "SelectedItemBackground";
        public const string SelectedItemForeground = "SelectedItemForeground";
        public const string SelectedItemFontWeight = "SelectedItemFontWeight";
        public const string SelectedItemFontStyle = "SelectedItemFontStyle";
        public const string SelectedItemFontSize = "SelectedItemFontSize";
        public const string SelectedItemFontFamily = "SelectedItemFontFamily";

        /// <summary>
        /// SelectedValue and SelectedItem are separate keys with different text, so a lookup for
        /// one never matches the other.
        /// </summary>
        public const string SelectedValue = "SelectedValue";
        public const string ItemsSource = "ItemsSource";
    }
}
