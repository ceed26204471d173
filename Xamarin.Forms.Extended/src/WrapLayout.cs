using System;

namespace Xamarin.Forms
{
    /// <summary>
    /// Lays its children out in a line along Orientation and starts a new line when the next child
    /// no longer fits, with Spacing between children and between lines.
    /// </summary>
    public class WrapLayout : Layout<View>
    {
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(WrapLayout), StackOrientation.Horizontal,
            propertyChanged: (bindable, oldValue, newValue) => ((WrapLayout)bindable).InvalidateLayout());
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(WrapLayout), 6d,
            propertyChanged: (bindable, oldValue, newValue) => ((WrapLayout)bindable).InvalidateLayout());

        public StackOrientation Orientation
        {
            get { return (StackOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(Arrange(0, 0, widthConstraint, heightConstraint, false));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrange(x, y, width, height, true);
        }

        /// <summary>
        /// The size a child takes in the layout.
        /// </summary>
        protected virtual Size GetChildSize(View child, double widthConstraint, double heightConstraint)
        {
            return child.Measure(widthConstraint, heightConstraint, MeasureFlags.IncludeMargins).Request;
        }

        /// <summary>
        /// Works along the line (u) and across lines (v), so one pass serves both orientations.
        /// Returns the size the children take.
        /// </summary>
        Size Arrange(double x, double y, double width, double height, bool layout)
        {
            var horizontal = Orientation == StackOrientation.Horizontal;
            var lineLimit = horizontal ? width : height;
            double u = 0, v = 0, lineThickness = 0, maxU = 0;

            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;

                var size = GetChildSize(child, width, height);
                var childU = horizontal ? size.Width : size.Height;
                var childV = horizontal ? size.Height : size.Width;

                if (u > 0 && u + childU > lineLimit)
                {
                    v += lineThickness + Spacing;
                    u = 0;
                    lineThickness = 0;
                }

                if (layout)
                {
                    var bounds = horizontal ? new Rectangle(x + u, y + v, childU, childV) : new Rectangle(x + v, y + u, childV, childU);
                    LayoutChildIntoBoundingRegion(child, bounds);
                }

                maxU = Math.Max(maxU, u + childU);
                u += childU + Spacing;
                lineThickness = Math.Max(lineThickness, childV);
            }

            var usedV = v + lineThickness;
            return horizontal ? new Size(maxU, usedV) : new Size(usedV, maxU);
        }
    }

    /// <summary>
    /// A WrapLayout whose children all take ItemWidth x ItemHeight (NaN lets a child measure that
    /// side itself).
    /// </summary>
    public class ItemsWrapLayout : WrapLayout
    {
        public static readonly BindableProperty ItemWidthProperty = BindableProperty.Create(nameof(ItemWidth), typeof(double), typeof(ItemsWrapLayout), double.NaN,
            propertyChanged: (bindable, oldValue, newValue) => ((ItemsWrapLayout)bindable).InvalidateLayout());
        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(ItemsWrapLayout), double.NaN,
            propertyChanged: (bindable, oldValue, newValue) => ((ItemsWrapLayout)bindable).InvalidateLayout());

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

        protected override Size GetChildSize(View child, double widthConstraint, double heightConstraint)
        {
            var width = double.IsNaN(ItemWidth) ? widthConstraint : ItemWidth;
            var height = double.IsNaN(ItemHeight) ? heightConstraint : ItemHeight;
            var size = base.GetChildSize(child, width, height);
            return new Size(double.IsNaN(ItemWidth) ? size.Width : ItemWidth, double.IsNaN(ItemHeight) ? size.Height : ItemHeight);
        }
    }
}
