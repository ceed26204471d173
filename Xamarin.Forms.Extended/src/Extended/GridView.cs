using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A Selector laid out in Columns columns (a negative count fits as many ItemWidth columns as
    /// there is room for); the platform reports scrolling through SendScroll.
    /// </summary>
    public class GridView : Selector
    {
        public static readonly BindableProperty ColumnsProperty = BindableProperty.Create(nameof(Columns), typeof(int), typeof(GridView), -1, BindingMode.TwoWay);
        public static readonly BindableProperty HorizontalSpacingProperty = BindableProperty.Create(nameof(HorizontalSpacing), typeof(double), typeof(GridView), 0d, BindingMode.TwoWay);
        public static readonly BindableProperty VerticalSpacingProperty = BindableProperty.Create(nameof(VerticalSpacing), typeof(double), typeof(GridView), 0d, BindingMode.TwoWay);
        public static readonly BindableProperty FirstVisibleItemProperty = BindableProperty.Create(nameof(FirstVisibleItem), typeof(int), typeof(GridView), 0, BindingMode.TwoWay);

        public event EventHandler<ScrollEventArgs> Scroll;

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public double HorizontalSpacing
        {
            get { return (double)GetValue(HorizontalSpacingProperty); }
            set { SetValue(HorizontalSpacingProperty, value); }
        }

        public double VerticalSpacing
        {
            get { return (double)GetValue(VerticalSpacingProperty); }
            set { SetValue(VerticalSpacingProperty, value); }
        }

        /// <summary>
        /// The item to scroll to when a new ItemsSource is shown.
        /// </summary>
        public int FirstVisibleItem
        {
            get { return (int)GetValue(FirstVisibleItemProperty); }
            set { SetValue(FirstVisibleItemProperty, value); }
        }

        public void SendScroll(ScrollEventArgs args)
        {
            Scroll?.Invoke(this, args);
        }
    }
}
