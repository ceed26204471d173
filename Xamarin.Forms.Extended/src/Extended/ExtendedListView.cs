namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A vertical list whose rows all take RowHeight.
    /// </summary>
    public class ExtendedListView : ExtendedCollectionView
    {
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ExtendedListView), -1, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((ExtendedListView)bindable).UpdateRowHeight());

        public ExtendedListView()
        {
            ItemSizingStrategy = ItemSizingStrategy.MeasureFirstItem;
        }

        public int RowHeight
        {
            get { return (int)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        void UpdateRowHeight()
        {
            ItemsLayout = new ListItemsAutoLayout(ItemsLayoutOrientation.Vertical) { ItemSize = RowHeight };
        }
    }
}
