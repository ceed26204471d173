/*
 * Replaces ScrollView's single Orientation with one visibility setting per axis and derives the
 * base Orientation from them. Changing either visibility property runs UpdateOrientation, which
 * writes base.Orientation; the inherited Orientation member is hidden here and throws if used.
 */
using System;
using Xamarin.Forms;

namespace Xamarin.Forms.Extended
{
	public class ExtendedScrollView : ScrollView
    {
        /// <summary>
        /// The propertyChanged callback runs only when a value actually changes, so the defaults
        /// (Disabled here, Hidden for vertical) do not by themselves call UpdateOrientation.
        /// </summary>
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create("HorizontalScrollBarVisibility", typeof(ExtendedScrollBarVisibility), typeof(ScrollView), ExtendedScrollBarVisibility.Disabled, BindingMode.TwoWay, propertyChanged: (bindable, oldvalue, newvalue) => ((ExtendedScrollView)bindable).UpdateOrientation());
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create("VerticalScrollBarVisibility", typeof(ExtendedScrollBarVisibility), typeof(ScrollView), ExtendedScrollBarVisibility.Hidden, BindingMode.TwoWay, propertyChanged: (bindable, oldvalue, newvalue) => ((ExtendedScrollView)bindable).UpdateOrientation());

        // This hides the base.Orientation member, clashing with our new functionality.
        [Obsolete("This property has been deprecated and should no longer be used.", true)]
        public new static readonly BindableProperty OrientationProperty = BindableProperty.Create("Orientation", typeof(ScrollOrientation), typeof(ExtendedScrollView), ScrollOrientation.Vertical, BindingMode.TwoWay);

        public ExtendedScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ExtendedScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }
        public ExtendedScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ExtendedScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        // This hides the base.Orientation member, clashing with our new functionality.
        [Obsolete("This property has been deprecated and should no longer be used.", true)]
        public new ScrollOrientation Orientation
        {
            // Both accessors throw NotSupportedException; code in this class reaches the real
            // value only through base.Orientation.
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Only Default and Visible count as scrolling on an axis; Hidden and Disabled do not. For
        /// example, Vertical Visible with Horizontal Hidden gives Vertical, both Visible gives
        /// Both, and when neither axis scrolls the result falls back to Vertical.
        /// </summary>
        private void UpdateOrientation()
        {
            var isVertical = VerticalScrollBarVisibility == ExtendedScrollBarVisibility.Default || VerticalScrollBarVisibility == ExtendedScrollBarVisibility.Visible;
            var isHorizontal = HorizontalScrollBarVisibility == ExtendedScrollBarVisibility.Default || HorizontalScrollBarVisibility == ExtendedScrollBarVisibility.Visible;

            if (isVertical && isHorizontal)
                base.Orientation = ScrollOrientation.Both;
            else if (isVertical)
                base.Orientation = ScrollOrientation.Vertical;
            else if (isHorizontal)
                base.Orientation = ScrollOrientation.Horizontal;
            else
                base.Orientation = ScrollOrientation.Vertical;
        }
    }
}
