namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// An IconAndTextControl that can be checked, drawn as a check box row.
    /// </summary>
    public class AndroidCheckBox : IconAndTextControl
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(AndroidCheckBox), false, BindingMode.TwoWay);

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
    }
}
