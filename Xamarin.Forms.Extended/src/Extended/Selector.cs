using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Base of the list views (ComboBox, GridView): shows ItemsSource with the item appearance
    /// settings below and keeps SelectedIndex, SelectedValue and each item's IsSelected in step.
    /// </summary>
    public class Selector : View, IExtendedFontElement, ILabelAndIcon, IElementController
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(List<SelectorItem>), typeof(Selector), null, BindingMode.TwoWay,
            propertyChanging: (bindable, oldValue, newValue) => ((Selector)bindable).OnItemsSourceChanging(oldValue, newValue),
            propertyChanged: (bindable, oldValue, newValue) => ((Selector)bindable).OnItemsSourceChanged(oldValue, newValue));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Selector), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((Selector)bindable).OnSelectedIndexChanged());
        public static readonly BindableProperty SelectedValueProperty = BindableProperty.Create(nameof(SelectedValue), typeof(object), typeof(Selector), null, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((Selector)bindable).OnSelectedValueChanged());

        public static readonly BindableProperty ItemWidthProperty = BindableProperty.Create(nameof(ItemWidth), typeof(double), typeof(Selector), double.NaN, BindingMode.TwoWay);
        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(Selector), 44d, BindingMode.TwoWay);
        public static readonly BindableProperty ItemPaddingProperty = BindableProperty.Create(nameof(ItemPadding), typeof(Thickness), typeof(Selector), default(Thickness), BindingMode.TwoWay);
        public static readonly BindableProperty HorizontalContentAlignmentProperty = BindableProperty.Create(nameof(HorizontalContentAlignment), typeof(LayoutAlignment), typeof(Selector), LayoutAlignment.Start, BindingMode.TwoWay);
        public static readonly BindableProperty VerticalContentAlignmentProperty = BindableProperty.Create(nameof(VerticalContentAlignment), typeof(LayoutAlignment), typeof(Selector), LayoutAlignment.Center, BindingMode.TwoWay);

        public static readonly BindableProperty IconPositionProperty = BindableProperty.Create(nameof(IconPosition), typeof(IconPosition), typeof(Selector), IconPosition.Left, BindingMode.TwoWay);
        public static readonly BindableProperty IconSpacingProperty = BindableProperty.Create(nameof(IconSpacing), typeof(double), typeof(Selector), 0d, BindingMode.TwoWay);
        public static readonly BindableProperty IconSizeProperty = BindableProperty.Create(nameof(IconSize), typeof(double), typeof(Selector), 20d, BindingMode.TwoWay);
        public static readonly BindableProperty ShowIconAsMonochromeProperty = BindableProperty.Create(nameof(ShowIconAsMonochrome), typeof(bool), typeof(Selector), false, BindingMode.TwoWay);

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(Selector), Color.Default, BindingMode.TwoWay);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(Selector), 0d, BindingMode.TwoWay);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Selector), 0, BindingMode.TwoWay);
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(Selector), Color.Default, BindingMode.TwoWay);

        public static readonly BindableProperty FontFamilyProperty = ExtendedFontElement.FontFamilyProperty;
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Selector), 14d, BindingMode.TwoWay);
        public static readonly BindableProperty FontStyleProperty = ExtendedFontElement.FontStyleProperty;
        public static readonly BindableProperty FontWeightProperty = ExtendedFontElement.FontWeightProperty;

        public Selector()
        {
            ItemAppearance = new ExtendedAppearance();
            SelectedItemAppearance = new ExtendedAppearance();
        }

        /// <summary>
        /// Raised when the user changes the selection on the platform control.
        /// </summary>
        public event EventHandler SelectedIndexChangedByRenderer;

        public ExtendedAppearance ItemAppearance { get; }

        public ExtendedAppearance SelectedItemAppearance { get; }

        public List<SelectorItem> ItemsSource
        {
            get { return (List<SelectorItem>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public object SelectedValue
        {
            get { return GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }

        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        public Thickness ItemPadding
        {
            get { return (Thickness)GetValue(ItemPaddingProperty); }
            set { SetValue(ItemPaddingProperty, value); }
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

        public IconPosition IconPosition
        {
            get { return (IconPosition)GetValue(IconPositionProperty); }
            set { SetValue(IconPositionProperty, value); }
        }

        public double IconSpacing
        {
            get { return (double)GetValue(IconSpacingProperty); }
            set { SetValue(IconSpacingProperty, value); }
        }

        public double IconSize
        {
            get { return (double)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }

        public bool ShowIconAsMonochrome
        {
            get { return (bool)GetValue(ShowIconAsMonochromeProperty); }
            set { SetValue(ShowIconAsMonochromeProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public Color ForegroundColor
        {
            get { return (Color)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        IExtendedFontElement ILabelAndIcon.Font => this;

        void IExtendedFontElement.OnFontFamilyChanged(string oldValue, string newValue) { }
        void IExtendedFontElement.OnFontStyleChanged(FontStyle oldValue, FontStyle newValue) { }
        void IExtendedFontElement.OnFontWeightChanged(FontWeight oldValue, FontWeight newValue) { }

        void IElementController.SetValueFromRenderer(BindableProperty property, object value)
        {
            // A selection made on the platform control is reported after it is applied.
            base.SetValueFromRenderer(property, value);
            if (property == SelectedIndexProperty)
                SelectedIndexChangedByRenderer?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnItemsSourceChanging(object oldValue, object newValue)
        {
        }

        /// <summary>
        /// A new list keeps the selected value: the index moves to the item holding it.
        /// </summary>
        protected virtual void OnItemsSourceChanged(object oldValue, object newValue)
        {
            OnSelectedValueChanged();
        }

        void OnSelectedIndexChanged()
        {
            var items = ItemsSource;
            if (items == null)
                return;

            for (int i = 0; i < items.Count; i++)
                items[i].IsSelected = i == SelectedIndex;

            if (SelectedIndex >= 0 && SelectedIndex < items.Count && items[SelectedIndex].Value?.ToString() != SelectedValue?.ToString())
                SelectedValue = items[SelectedIndex].Value;
        }

        void OnSelectedValueChanged()
        {
            var items = ItemsSource;
            if (items == null || SelectedValue == null)
                return;

            var value = SelectedValue?.ToString();
            SelectedIndex = items.FindIndex(item => item.Value?.ToString() == value);
        }
    }
}
