/*
 * Builds the app's Xamarin.Forms controls with shared theme colors, font sizes and layout
 * settings, so pages get consistent views from one place. Size values go through
 * GetWidthInDevicePixels, GetHeightInDevicePixels and GetFontSizeInDevicePixels, which return
 * their input unchanged, so every converted measure stays as given. Some factories branch on
 * Device.RuntimePlatform to pick separate sizes for Android, iOS and all other platforms.
 * Higher-level factories build on lower ones: section labels call CreateLabel, the password entry
 * calls CreateEntry, and CreateGridAlternate stacks buttons made by CreateLabelWithIconButton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.Pages
{
    /// <summary>
    /// Holds no state, so every call returns a new, independent control.
    /// </summary>
    internal static class ControlFactory
    {
        /// <summary>
        /// Default font size for labels, radio buttons, hyperlink and plain buttons and icon
        /// labels, and the numerator in GetAutoGenDefaultScaleFactor.
        /// </summary>
        private const double DefaultWindowsFontSize = 15;

        private const double AndroindAndIOSScaleFactor = 2.0 / 3.0;

        #region Measure Converters
        /// <summary>
        /// x goes through the width conversion and y through the height conversion; with both
        /// returning their input, CreatePoint(3, 4) yields Point(3, 4).
        /// </summary>
        internal static Point CreatePoint(double x, double y)
        {
            return new Point(GetWidthInDevicePixels(x), GetHeightInDevicePixels(y));
        }
        #endregion

        #region Generic Controls
        /// <summary>
        /// Items stack vertically at a fixed item size, and MeasureFirstItem measures only the
        /// first item and reuses that size for the rest.
        /// </summary>
        internal static ExtendedCollectionView CreateCollectionView(double itemHeight)
        {
            var cv = new ExtendedCollectionView();
            cv.ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem;

            var itemsLayout = new ListItemsAutoLayout(ItemsLayoutOrientation.Vertical);
            // itemHeight is used as given, without going through GetHeightInDevicePixels as most
            // other sizes here do.
            itemsLayout.ItemSize = itemHeight;
            cv.ItemsLayout = itemsLayout;

            return cv;
        }

        /// <summary>
        /// Uses the same value on all four sides, e.g. CreateThickness(8) gives Thickness(8, 8, 8,
        /// 8).
        /// </summary>
        internal static Thickness CreateThickness(double uniformSize)
        {
            return CreateThickness(uniformSize, uniformSize, uniformSize, uniformSize);
        }

        /// <summary>
        /// Left and right go through the width conversion and top and bottom through the height
        /// conversion, so each axis would scale separately if the conversions differed.
        /// </summary>
        internal static Thickness CreateThickness(double left, double top, double right, double bottom)
        {
            return new Thickness(
                GetWidthInDevicePixels(left),
                GetHeightInDevicePixels(top),
                GetWidthInDevicePixels(right),
                GetHeightInDevicePixels(bottom));
        }
        #endregion

        #region Inputs
        internal static Xamarin.Forms.Extended.RadioButton CreateRadioButton()
        {
            return new Xamarin.Forms.Extended.RadioButton()
            {
                FontSize = GetFontSizeInDevicePixels(DefaultWindowsFontSize),
                TextColor = Theme.ForegroundColor
            };
        }
        #endregion

        #region Labels
        internal static ExtendedLabel CreateSectionLabel(string text)
        {
            // Large 24-point heading with a 21 top margin that separates it from the content above
            // and a fixed height of 30.
            var label = CreateLabel(text, 24, 1);
            label.Margin = new Thickness(0, GetHeightInDevicePixels(21), 0, 0);
            label.HeightRequest = GetHeightInDevicePixels(30);
            return label;
        }

        /// <summary>
        /// Smaller 17-point variant with a larger 24 top margin and 33 height; it returns View, so
        /// callers need a cast to reach label properties.
        /// </summary>
        internal static View CreateSectionLabel2(string text)
        {
            var label = CreateLabel(text, 17, 1);
            label.Margin = new Thickness(0, GetHeightInDevicePixels(24), 0, 0);
            label.HeightRequest = GetHeightInDevicePixels(33);
            return label;
        }

        /// <summary>
        /// Uses the default font size; opacity defaults to fully opaque.
        /// </summary>
        internal static ExtendedLabel CreateLabel(string text, double opacity = 1)
        {
            return CreateLabel(text, DefaultWindowsFontSize, opacity);
        }

        /// <summary>
        /// Text stays on one line, and overflow is cut at a word boundary with an ellipsis instead
        /// of wrapping.
        /// </summary>
        internal static ExtendedLabel CreateLabel(string text, double fontSize, double opacity)
        {
            return new ExtendedLabel()
            {
                TextColor = Theme.ForegroundColor,
                Text = text,
                FontSize = GetFontSizeInDevicePixels(fontSize),
                TextTrimming = TextTrimming.WordEllipsis,
                TextWrapping = TextWrapping.NoWrap,
                Opacity = opacity
            };
        }
        #endregion

        #region Textboxes
        internal static Entry CreateEntry(string placeholder = null)
        {
            var entry = new Entry
            {
                BackgroundColor = Color.Transparent,
                TextColor = Theme.ForegroundColor,
                Placeholder = placeholder,
                PlaceholderColor = Color.FromRgba(Theme.ForegroundColor.R, Theme.ForegroundColor.G, Theme.ForegroundColor.B, 0.5),
            };
            // Only Android (18) and iOS (17) get explicit font sizes, set as raw values without
            // conversion; other platforms keep the Entry default.
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    entry.FontSize = 18;
                    break;

                case "iOS":
                    entry.FontSize = 17;
                    break;
            }
            return entry;
        }

        /// <summary>
        /// Same themed entry as CreateEntry, with input masked.
        /// </summary>
        internal static Entry CreatePasswordEntry(string placeholder = null)
        {
            var entry = CreateEntry(placeholder);
            entry.IsPassword = true;
            return entry;
        }
        #endregion

        #region Buttons
        internal static ExtendedButton CreateHyperlinkButton(string text, string navigateUri)
        {
            // The Uri is built inside the lambda, so it is parsed only on click, not when the
            // button is created; the async lambda becomes a fire-and-forget Action.
            return CreateHyperlinkButton(text, async () => await Launcher.OpenAsync(new Uri(navigateUri)));
        }

        internal static ExtendedButton CreateHyperlinkButton(string text, Action clickAction)
        {
            var button = new ExtendedButton
            {
                Text = text,
                TextColor = Theme.AccentColor,
                FontSize = GetFontSizeInDevicePixels(DefaultWindowsFontSize)
            };
            // Drops the sender and event args, so clickAction needs no parameters.
            button.Clicked += (a, b) =>
            {
                clickAction();
            };
            button.HeightRequest = GetHeightInDevicePixels(32);
            // Underline, start alignment and a transparent background make the button look like
            // link text rather than a filled button.
            button.TextDecorations = TextDecorations.Underline;
            button.HorizontalContentAlignment = Xamarin.Forms.LayoutAlignment.Start;
            button.VerticalContentAlignment = Xamarin.Forms.LayoutAlignment.Start;
            button.BackgroundColor = Color.Transparent;
            return button;
        }

        internal static ExtendedButton CreateButton(string text, string navigateUri)
        {
            // Any exception from parsing the Uri or opening it is caught and dropped, so a failed
            // click has no visible effect.
            return CreateButton(text, x =>
                {
                    try
                    {
                        Device.OpenUri(new Uri(navigateUri));
                    }
                    catch { }
                }
            );
        }

        internal static ExtendedButton CreateButton(string text, Action<ExtendedButton> clickEvent)
        {
            // An HRButton returned as ExtendedButton; its background is the foreground color with
            // alpha multiplied by 0.2, giving a faint tinted fill.
            var button = new Views.HRButton
            {
                Text = text,
                TextColor = Theme.ForegroundColor,
                BackgroundColor = Theme.ForegroundColor.MultiplyAlpha(0.2),
                CornerRadius = 0,
                HeightRequest = GetHeightInDevicePixels(32),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 10, 0),
                FontSize = GetFontSizeInDevicePixels(DefaultWindowsFontSize)
            };
            // The handler gets the clicked button itself, so one callback can update the button
            // that raised it.
            button.Clicked += (a, b) => clickEvent(button);
            return button;
        }

        /// <summary>
        /// A button of the page's tool bar, shown as its icon.
        /// </summary>
        internal static ToolbarItem CreateToolbarItem(string text, AlveMex.Data.FontSymbol icon, Action clicked)
        {
            // The icon image is resolved from the font symbol once, when the item is created.
            var item = new ExtendedToolbarItem { Text = text, IconImageSource = Icons.FontIconFactory.GetFontIconSource(icon) };
            item.Clicked += (a, b) => clicked();
            return item;
        }
        #endregion

        #region Pickers and ComboBoxes
        internal static Views.ComboBoxForEditor CreateComboBox()
        {
            var view = new Views.ComboBoxForEditor
            {
                ShowIconAsMonochrome = true,
                HorizontalContentAlignment = LayoutAlignment.Center,
                VerticalContentAlignment = LayoutAlignment.Center,
                ForegroundColor = Theme.ForegroundColor,
                BackgroundColor = Color.Transparent
            };
            // Normal items use the theme foreground, and the selected item also gets a faint 10%
            // foreground tint as its background.
            view.ItemAppearance.ForegroundColor = Theme.ForegroundColor;
            view.SelectedItemAppearance.ForegroundColor = Theme.ForegroundColor;
            view.SelectedItemAppearance.BackgroundColor = Theme.ForegroundColor.MultiplyAlpha(0.1);
            // Android sets height 28, font 18 and item height 60; iOS sets height 26 and font 17
            // but keeps the default item height; other platforms get font 15 and item height 44
            // but no height request.
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    view.HeightRequest = 28;
                    view.FontSize = 18;
                    view.ItemHeight = 60;
                    break;

                case "iOS":
                    view.HeightRequest = 26;
                    view.FontSize = 17;
                    break;

                default:
                    view.FontSize = DefaultWindowsFontSize;
                    view.ItemHeight = 44;
                    break;
            }
            return view;
        }
        #endregion

        #region Line Breaks
        /// <summary>
        /// A thin spacer or divider whose height goes through the height conversion.
        /// </summary>
        internal static Xamarin.Forms.Extended.Rectangle CreateRectangle(double heightRequest)
        {
            return new Xamarin.Forms.Extended.Rectangle()
            {
                HeightRequest = GetHeightInDevicePixels(heightRequest),
            };
        }

        /// <summary>
        /// Spacing goes through the height conversion because StackLayout stacks vertically by
        /// default.
        /// </summary>
        internal static StackLayout CreateStackLayout(double spacing)
        {
            return new StackLayout()
            {
                Spacing = GetHeightInDevicePixels(spacing)
            };
        }
        #endregion

        /// <summary>
        /// Raw, unconverted metrics identical to CreateLabelWithIcon (font 15, height 44, icon 24,
        /// spacing 17, left padding 16), so button rows and icon labels line up.
        /// </summary>
        public static ExtendedButton CreateLabelWithIconButton()
        {
            var button = new ExtendedButton
            {
                FontSize = DefaultWindowsFontSize,
                TextColor = Theme.ForegroundColor,
                HorizontalContentAlignment = LayoutAlignment.Start,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                CornerRadius = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 44,
                IconPosition = IconPosition.Left,
                IconSpacing = 17,
                VerticalContentAlignment = LayoutAlignment.Center,
                ShowIconAsMonochrome = true,
                IconSize = 24,
                Padding = new Thickness(16, 0, 0, 0),
            };
            return button;
        }

        public static AndroidCheckBox CreateAndroidCheckBox()
        {
            // Smaller metrics than the icon button; the -1.5 top padding nudges the content
            // slightly upward.
            var button = new AndroidCheckBox
            {
                FontSize = 14,
                TextColor = Theme.ForegroundColor,
                HorizontalContentAlignment = LayoutAlignment.Start,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                CornerRadius = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                IconPosition = IconPosition.Left,
                IconSpacing = 15,
                VerticalContentAlignment = LayoutAlignment.Center,
                ShowIconAsMonochrome = true,
                IconSize = 22,
                Padding = new Thickness(9, -1.5, 4, 0)
            };
            return button;
        }

        public static IconAndTextControl CreateLabelWithIcon()
        {
            // Same metrics as CreateLabelWithIconButton, for non-clickable icon-and-text rows.
            var iconAndText = new IconAndTextControl
            {
                FontSize = DefaultWindowsFontSize,
                TextColor = Theme.ForegroundColor,
                HorizontalContentAlignment = LayoutAlignment.Start,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                CornerRadius = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 44,
                IconPosition = IconPosition.Left,
                IconSpacing = 17,
                VerticalContentAlignment = LayoutAlignment.Center,
                ShowIconAsMonochrome = true,
                IconSize = 24,
                Padding = new Thickness(16, 0, 0, 0),
            };
            return iconAndText;
        }

        public static IconAndTextControl CreateSmallLabelWithIcon()
        {
            // Scaled-down variant: font 12, height 35, icon 19, spacing 14, left padding 13.
            var iconAndText = new IconAndTextControl
            {
                FontSize = 12,
                TextColor = Theme.ForegroundColor,
                HorizontalContentAlignment = LayoutAlignment.Start,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                CornerRadius = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = 35,
                IconPosition = IconPosition.Left,
                IconSpacing = 14,
                VerticalContentAlignment = LayoutAlignment.Center,
                ShowIconAsMonochrome = true,
                IconSize = 19,
                Padding = new Thickness(13, 0, 0, 0),
            };
            return iconAndText;
        }

        internal static Grid CreateGrid()
        {
            // Zero row and column spacing, so children touch; callers add their own definitions.
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill            
            };

            return grid;
        }

        internal static StackLayout CreateStackLayout()
        {
            // Unlike CreateStackLayout(double), spacing is fixed at 0 and the layout fills both
            // directions.
            var stack = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            return stack;
        }

        /// <summary>
        /// Adds one Auto-height row per item, in enumeration order, each holding one button.
        /// </summary>
        internal static Grid CreateGridAlternate(IEnumerable<ButtonData> items)
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            foreach (var item in items)
            {
                var button = CreateLabelWithIconButton();
                button.Text = item.Text;
                button.Icon = item.Icon;
                // Overrides the factory's monochrome setting, so item icons keep their own colors.
                button.ShowIconAsMonochrome = false;
                // Each foreach iteration has its own item variable in C#, so every button invokes
                // its own item's Clicked.
                button.Clicked += (a, b) => item.Clicked();
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                // Spans column 0 to 1 and only the newest row, e.g. for the third item the count
                // is 3, giving top 2 and bottom 3.
                grid.Children.Add(button, 0, 1, grid.RowDefinitions.Count - 1, grid.RowDefinitions.Count);
            }

            return grid;
        }

        public static ExtendedButton CreateDrawerButtonNEW()
        {
            // Every switch branch, including default, overwrites these zeros before the button is
            // built.
            double fontSize = 0;
            double iconSize = 0;
            double iconSpacing = 0;
            double heightRequest = 0;
            double leftPadding = 0;
            FontWeight fontWeight = FontWeight.Regular;
            // iOS and Android differ only in weight (Regular vs Medium); other platforms use a
            // smaller left padding of 16 and wider icon spacing of 27.
            switch (Device.RuntimePlatform)
            {
                case "iOS":
                    iconSize = 16;
                    leftPadding = 26;
                    iconSpacing = 18;
                    heightRequest = 48;
                    fontSize = DefaultWindowsFontSize;
                    fontWeight = FontWeight.Regular;
                    break;

                case "Android":
                    iconSize = 16;
                    leftPadding = 26;
                    iconSpacing = 18;
                    heightRequest = 48;
                    fontSize = DefaultWindowsFontSize;
                    fontWeight = FontWeight.Medium;
                    break;

                default:
                    iconSize = 16;
                    leftPadding = 16;
                    iconSpacing = 27;
                    heightRequest = 48;
                    fontSize = DefaultWindowsFontSize;
                    fontWeight = FontWeight.Regular;
                    break;
            }

            var button = new Views.HRButton
            {
                FontSize = fontSize,
                FontWeight = fontWeight,
                TextColor = Theme.ForegroundColor,
                HorizontalContentAlignment = LayoutAlignment.Start,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                CornerRadius = 0,
                BackgroundColor = Color.Transparent,
                HeightRequest = heightRequest,
                IconPosition = IconPosition.Left,
                IconSpacing = iconSpacing,
                VerticalContentAlignment = LayoutAlignment.Center,
                ShowIconAsMonochrome = true,
                IconSize = iconSize,
                Padding = new Thickness(leftPadding, 0, 0, 0),
            };
            return button;
        }

        #region Internal Scale Factor Implementation
        /// <summary>
        /// With the height conversion returning its input, this gives 15 / 10 = 1.5.
        /// </summary>
        private static double GetAutoGenDefaultScaleFactor()
        {
            var periodNoDpiHeight = GetHeightInDevicePixels(10);
            return DefaultWindowsFontSize / periodNoDpiHeight;
        }

        /// <summary>
        /// Font sizes are treated as vertical measures and scale like heights.
        /// </summary>
        public static double GetFontSizeInDevicePixels(double fontSize)
        {
            return GetHeightInDevicePixels(fontSize);
        }

        /// <summary>
        /// Returns the value unchanged; every converted vertical size, margin and font size passes
        /// through here.
        /// </summary>
        public static double GetHeightInDevicePixels(double height)
        {
            return height;
        }

        /// <summary>
        /// Returns the value unchanged; horizontal sizes pass through here, as in CreateThickness
        /// and CreatePoint.
        /// </summary>
        public static double GetWidthInDevicePixels(double width)
        {
            return width;
        }
        #endregion
    }
}
