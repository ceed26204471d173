using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlveMex.Designer
{
    /// <summary>
    /// The scroll viewer around the device frame on the design surface (XamlDesigner.xaml): its content is
    /// scaled by CurrentZoom (1 is full size; a zoom of 0 or less, as in a project that stored none, is 1).
    /// </summary>
    public class ZoomScrollViewer : ScrollViewer
    {
        public static readonly DependencyProperty CurrentZoomProperty = DependencyProperty.Register(
            nameof(CurrentZoom), typeof(double), typeof(ZoomScrollViewer),
            new PropertyMetadata(1.0, (d, e) => ((ZoomScrollViewer)d).ApplyZoom(), (d, value) => (double)value > 0 ? value : 1.0));

        public ZoomScrollViewer()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }

        public double CurrentZoom
        {
            get => (double)GetValue(CurrentZoomProperty);
            set => SetValue(CurrentZoomProperty, value);
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            ApplyZoom();
        }

        void ApplyZoom()
        {
            if (Content is FrameworkElement content)
                content.LayoutTransform = new ScaleTransform(CurrentZoom, CurrentZoom);
        }
    }
}
