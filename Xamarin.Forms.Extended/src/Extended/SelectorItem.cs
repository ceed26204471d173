namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// One entry of a Selector's ItemsSource: its text, icon and value, and whether it is the
    /// selected one.
    /// </summary>
    public class SelectorItem : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SelectorItem), null, BindingMode.TwoWay);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(SelectorItem), null, BindingMode.TwoWay);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(SelectorItem), null, BindingMode.TwoWay);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SelectorItem), false, BindingMode.TwoWay);

        public SelectorItem(Selector selector)
        {
            Selector = selector;
        }

        /// <summary>
        /// The selector the item was made for.
        /// </summary>
        public Selector Selector { get; }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public override string ToString() => Text;
    }
}
