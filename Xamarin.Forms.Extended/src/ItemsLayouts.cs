namespace Xamarin.Forms
{
    /// <summary>
    /// A linear items layout whose items all take ItemSize along the orientation (a negative
    /// size lets each item measure itself).
    /// </summary>
    public class ListItemsAutoLayout : LinearItemsLayout
    {
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(ListItemsAutoLayout), -1d);

        public ListItemsAutoLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }

        public double ItemSize
        {
            get { return (double)GetValue(ItemSizeProperty); }
            set { SetValue(ItemSizeProperty, value); }
        }
    }

    /// <summary>
    /// A grid items layout of ItemWidth x ItemHeight cells that fits as many columns as the width
    /// holds; SpanSizeLookup lets an item span several columns.
    /// </summary>
    public class GridAutoFitItemsLayout : GridItemsLayout
    {
        public static readonly BindableProperty ItemWidthProperty = BindableProperty.Create(nameof(ItemWidth), typeof(double), typeof(GridAutoFitItemsLayout), -1d);
        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(GridAutoFitItemsLayout), -1d);

        public GridAutoFitItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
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

        public ISpanSizeLookup SpanSizeLookup { get; set; }
    }
}
