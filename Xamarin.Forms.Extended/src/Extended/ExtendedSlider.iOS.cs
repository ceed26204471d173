/*
 * A Slider whose range and value can be given as formatted objects, either numbers or time strings
 * such as "m:ss" or "h:mm:ss", which are parsed into Minimum, Maximum and Value, with time strings
 * becoming seconds. The renderer reports drags through SendValueChangedByRenderer, which formats
 * Value back into FormattedValue and records a timestamp. A FormattedValue change within two
 * seconds of that timestamp is not written to Value at once; a delayed WaitTask retries instead,
 * so the binding echo does not fight an ongoing drag. UpdateRange also caches the minimum and
 * maximum formats that decide how values are shown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Extended
{
    public class ExtendedSlider : Slider
    {
        public ExtendedSlider()
        {
            // With the default FormattedMinimum 0 and FormattedMaximum 100 (boxed ints, so no time
            // format), this sets the range to 0..100 as soon as the slider is created.
            UpdateRange();
        }

        /// <summary>
        /// Cached by UpdateRange; a colon in either one switches GetFormattedValue to time output.
        /// </summary>
        string _minFormat, _maxFormat;

        public event EventHandler ValueChangedByRenderer;

        /// <summary>
        /// Only acts when the formatted text changes, so with the "F0" format moving from 3.2 to
        /// 3.4 (both "3") raises nothing. The timestamp is set before FormattedValue so that the
        /// UpdateValue triggered by that assignment sees a fresh renderer change and defers instead
        /// of writing Value back.
        /// </summary>
        public void SendValueChangedByRenderer()
        {
            var newFormattedValue = GetFormattedValue(Value);
            var oldFormattedValue = FormattedValue?.ToString();

            if (newFormattedValue != oldFormattedValue)
            {
                // value to be reflected on the label or whatever by the renderer
                _changedByRendererTimestamp = DateTime.Now;
                _waiting = false;
                FormattedValue = newFormattedValue;


                ValueChangedByRenderer?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Example: with a time range, 90 seconds becomes "1:30" and 4000 seconds (at least 3600)
        /// becomes "1:06:40". Any exception, such as from an invalid custom Format, is returned as
        /// its message text and shown as the formatted value.
        /// </summary>
        private string GetFormattedValue(double nativeValue)
        {
            try
            {
                if (UsingTimeSpan(_minFormat) || UsingTimeSpan(_maxFormat))
                {
                    var format = nativeValue >= (60 * 60) ? @"h\:mm\:ss" : @"m\:ss";
                    var timeSpan = TimeSpan.FromSeconds(nativeValue);
                    return timeSpan.ToString(format);
                }
                else if (!string.IsNullOrEmpty(Format))
                {
                    return nativeValue.ToString(Format);
                }
                return nativeValue.ToString("F0");
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// A plain property, not bindable, so changing it raises no property change.
        /// </summary>
        public ExtendedFileImageSource Thumb { get; set; }

        public Color ForegroundColor
        {
            get { return (Color)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }

        public double ThumbSize
        {
            get { return (double)GetValue(ThumbSizeProperty); }
            set { SetValue(ThumbSizeProperty, value); }
        }

        public SliderOrientation Orientation
        {
            get { return (SliderOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public string Format
        {
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create("ForegroundColor", typeof(Color), typeof(ExtendedSlider), Color.Default, BindingMode.TwoWay);
        public static readonly BindableProperty ThumbSizeProperty = BindableProperty.Create("ThumbSize", typeof(double), typeof(ExtendedSlider), 0.0d, BindingMode.TwoWay);
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(SliderOrientation), typeof(ExtendedSlider), SliderOrientation.Vertical, BindingMode.TwoWay);

        public void OnFormatChanged()
        {
        }

        public static readonly BindableProperty FormatProperty = BindableProperty.Create(nameof(Format), typeof(string), typeof(ExtendedSlider), null, BindingMode.TwoWay,
            propertyChanged: (sender, oldValue, newValue) =>
            {
                (sender as ExtendedSlider)?.OnFormatChanged();
            }
        );


        public object FormattedMaximum
        {
            get { return GetValue(FormattedMaximumProperty); }
            set { SetValue(FormattedMaximumProperty, value); }
        }

        public void OnFormattedMaximumChanged()
        {
            UpdateRange();
        }

        public static readonly BindableProperty FormattedMaximumProperty = BindableProperty.Create(nameof(FormattedMaximum), typeof(object), typeof(ExtendedSlider), 100, BindingMode.TwoWay,
            propertyChanged: (sender, oldValue, newValue) =>
            {
                (sender as ExtendedSlider)?.OnFormattedMaximumChanged();
            }
        );

        public object FormattedMinimum
        {
            get { return GetValue(FormattedMinimumProperty); }
            set { SetValue(FormattedMinimumProperty, value); }
        }

        public void OnFormattedMinimumChanged()
        {
            UpdateRange();
        }

        public static readonly BindableProperty FormattedMinimumProperty = BindableProperty.Create(nameof(FormattedMinimum), typeof(object), typeof(ExtendedSlider), 0, BindingMode.TwoWay,
            propertyChanged: (sender, oldValue, newValue) =>
            {
                (sender as ExtendedSlider)?.OnFormattedMinimumChanged();
            }
        );

        public object FormattedValue
        {
            get { return GetValue(FormattedValueProperty); }
            set { SetValue(FormattedValueProperty, value); }
        }

        public void OnFormattedValueChanged()
        {
            UpdateValue();
        }

        public static readonly BindableProperty FormattedValueProperty = BindableProperty.Create(nameof(FormattedValue), typeof(object), typeof(ExtendedSlider), 0, BindingMode.TwoWay,
            propertyChanged: (sender, oldValue, newValue) =>
            {
                (sender as ExtendedSlider)?.OnFormattedValueChanged();
            }
        );

        /// <summary>
        /// More than two seconds after the last renderer change, the parsed FormattedValue is
        /// applied to Value directly. Otherwise a single WaitTask is started, with _waiting
        /// preventing a second one while one is pending. Before any renderer change the timestamp
        /// is DateTime.MinValue, so the value applies immediately.
        /// </summary>
        void UpdateValue()
        {
            if (DateTime.Now.Subtract(_changedByRendererTimestamp).TotalSeconds > 2)
            {
                _waiting = false;
                Value = GetRequestedValue();
            }
            else if (!_waiting)
            {
                _waiting = true;
                Task.Run(() => WaitTask());
            }
        }

        /// <summary>
        /// The 2150 ms delay is just past the two-second window, so the retried UpdateValue
        /// normally applies the value unless the renderer reported again meanwhile. The retry is
        /// marshalled back to the main thread, and it happens only if Value still differs from the
        /// requested value.
        /// </summary>
        async Task WaitTask()
        {
            await Task.Delay(2150);
            _waiting = false;
            if (Value != GetRequestedValue())
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateValue();
                });
            }
        }

        /// <summary>
        /// Falls back to Minimum when FormattedValue is null or does not parse in its format.
        /// </summary>
        private double GetRequestedValue()
        {
            var format = GetFormat(FormattedValue);
            var val = FormattedValue?.ToString();
            if (TryParseNativeValue(val, format, out var doubleValue))
                return doubleValue;

            return Minimum;
        }

        /// <summary>
        /// Time formats are parsed exactly into total seconds ("1:30" with m\:ss gives 90); a time
        /// string that fails is not retried as a plain number. Other strings go through
        /// double.TryParse with the current culture.
        /// </summary>
        bool TryParseNativeValue(string s, string format, out double result)
        {
            if (s != null)
            {
                if (UsingTimeSpan(format))
                {
                    if (TimeSpan.TryParseExact(s, format, null, out var ts))
                    {
                        result = ts.TotalSeconds;
                        return true;
                    }
                }
                else if (double.TryParse(s, out double doubleValue))
                {
                    result = doubleValue;
                    return true;
                }
            }

            result = 0;
            return false;
        }

        bool UsingTimeSpan(string format)
        {
            // Any colon counts, including the escaped ones in h\:mm\:ss and m\:ss.
            return format?.Contains(":") == true;
        }

        /// <summary>
        /// An explicit Format always wins. Otherwise only strings are inspected: two colons
        /// ("1:02:03") mean h\:mm\:ss, one colon means m\:ss, and non-strings such as the int
        /// defaults give null.
        /// </summary>
        string GetFormat(object value)
        {
            if (!string.IsNullOrEmpty(Format))
            {
                return Format;
            }
            else if (value is string str)
            {
                var count = str.Count(f => f == ':');
                if (count == 2)
                    return @"h\:mm\:ss";
                else if (count == 1)
                    return @"m\:ss";
                else
                    return null;
            }
            return null;
        }

        void UpdateRange()
        {
            // Nothing changes unless both bounds are set, both parse, and max is strictly greater
            // than min.
            if (FormattedMinimum != null && FormattedMaximum != null)
            {
                _minFormat = GetFormat(FormattedMinimum);
                _maxFormat = GetFormat(FormattedMaximum);
                if (TryParseNativeValue(FormattedMinimum.ToString(), _minFormat, out var min) &&
                    TryParseNativeValue(FormattedMaximum.ToString(), _maxFormat, out var max))
                {
                    if (max > min)
                    {
                        // The order keeps Minimum below Maximum at every step. Example: going from
                        // 0..100 to 200..300, min 200 is not below the current 100, so Maximum
                        // becomes 300 first and then Minimum 200.
                        if (min < Maximum)
                        {
                            // we have to set both in this order to avoid crash
                            Minimum = min;
                            Maximum = max;
                        }
                        else
                        {
                            // we have to set both in this order to avoid crash
                            Maximum = max;
                            Minimum = min;
                        }
                        // Value is re-derived from FormattedValue so it matches the new range.
                        Value = GetRequestedValue();
                    }
                }
            }
        }

        DateTime _changedByRendererTimestamp;
        bool _waiting;
    }
}
