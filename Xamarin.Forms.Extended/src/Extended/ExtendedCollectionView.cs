using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A CollectionView with a border, a click on an item (reported even when nothing is
    /// selectable) and reordering by drag, which MoveItemDelegate carries out.
    /// </summary>
    public class ExtendedCollectionView : CollectionView
    {
        public static readonly BindableProperty CanReorderItemsProperty = BindableProperty.Create(nameof(CanReorderItems), typeof(bool), typeof(ExtendedCollectionView), false, BindingMode.TwoWay);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ExtendedCollectionView), Color.Default, BindingMode.TwoWay);
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(ExtendedCollectionView), 0d, BindingMode.TwoWay);

        public event EventHandler<object> ItemClicked;

        public bool CanReorderItems
        {
            get { return (bool)GetValue(CanReorderItemsProperty); }
            set { SetValue(CanReorderItemsProperty, value); }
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

        public IMoveItemDelegate MoveItemDelegate { get; set; }

        public void SendItemClicked(object item)
        {
            ItemClicked?.Invoke(this, item);
        }
    }
}
