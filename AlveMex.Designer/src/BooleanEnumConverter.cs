/*
 * Converts between AlveMex.Data.BooleanEnum and bool for WPF bindings, reading enum value 0 as
 * true and any other value as false.
 */
#pragma warning disable 1591

public sealed class BooleanEnumConverter:System.Windows.Data.IValueConverter{
         public BooleanEnumConverter() {
         }
         public object Convert(object value,System.Type targetType,object parameter,System.Globalization.CultureInfo culture) {
                  if (value is AlveMex.Data.BooleanEnum) {
                  return (AlveMex.Data.BooleanEnum) value==0;
                  } return false;
         }
         public object ConvertBack(object value,System.Type targetType,object parameter,System.Globalization.CultureInfo culture) {
                  if (value is bool) {
                  // True maps back to 0 and false to 1, so a round trip turns any nonzero value
                  // into 1; non-bool input returns false.
                  return (bool) value ? (AlveMex.Data.BooleanEnum) 0 : (AlveMex.Data.BooleanEnum) 1;
                  } return false;
         }
}
#pragma warning restore 1591
