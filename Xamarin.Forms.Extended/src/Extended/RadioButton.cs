using System;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A radio button with text; checking one clears the others of the same GroupName. The
    /// platform reports a change through SetIsCheckedFromRenderer.
    /// </summary>
    public class RadioButton : View, IExtendedFontElement
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(RadioButton), false, BindingMode.TwoWay);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(RadioButton), null, BindingMode.TwoWay, propertyChanged: OnMeasureChanged);
        public static readonly BindableProperty GroupNameProperty = BindableProperty.Create(nameof(GroupName), typeof(string), typeof(RadioButton), null, BindingMode.TwoWay);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(RadioButton), Color.Default, BindingMode.TwoWay);
        public static readonly BindableProperty FontFamilyProperty = ExtendedFontElement.FontFamilyProperty;
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(RadioButton), 14d, BindingMode.TwoWay, propertyChanged: OnMeasureChanged);
        public static readonly BindableProperty FontStyleProperty = ExtendedFontElement.FontStyleProperty;
        public static readonly BindableProperty FontWeightProperty = ExtendedFontElement.FontWeightProperty;

        public event EventHandler Checked;

        public event EventHandler Unchecked;

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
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

        /// <summary>
        /// Nothing happens when the value is unchanged, so no duplicate events are raised.
        /// </summary>
        public void SetIsCheckedFromRenderer(bool value)
        {
            if (IsChecked != value)
            {
                SetValueFromRenderer(IsCheckedProperty, value);
                if (IsChecked)
                    Checked?.Invoke(this, EventArgs.Empty);
                else
                    Unchecked?.Invoke(this, EventArgs.Empty);
            }
        }

        void IExtendedFontElement.OnFontFamilyChanged(string oldValue, string newValue) => InvalidateMeasure();
        void IExtendedFontElement.OnFontStyleChanged(FontStyle oldValue, FontStyle newValue) => InvalidateMeasure();
        void IExtendedFontElement.OnFontWeightChanged(FontWeight oldValue, FontWeight newValue) => InvalidateMeasure();

        static void OnMeasureChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RadioButton)bindable).InvalidateMeasure();
        }
    }
}
