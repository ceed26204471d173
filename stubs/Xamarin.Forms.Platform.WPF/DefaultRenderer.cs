// Stand-in for Xamarin.Forms.Platform.WPF: the page, layout and label renderers of the platform, as one plain renderer for every element no renderer is registered for.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Xamarin.Forms.Platform.WPF
{
    /// <summary>
    /// A Label shows its text. Any other element is a canvas holding the renderers of its visual
    /// children at the bounds Forms lays them out at: a NavigationPage shows its current page, a
    /// FlyoutPage its detail page.
    /// </summary>
    internal sealed class DefaultRenderer : VisualElementRenderer<VisualElement, FrameworkElement>
    {
        readonly List<VisualElement> _children = new List<VisualElement>();

        protected override void OnElementChanged(ElementChangedEventArgs<VisualElement> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.ChildAdded -= OnChildrenChanged;
                e.OldElement.ChildRemoved -= OnChildrenChanged;
            }
            if (e.NewElement is Label)
            {
                SetNativeControl(new TextBlock { TextWrapping = TextWrapping.Wrap });
                UpdateText();
            }
            else if (e.NewElement != null)
            {
                SetNativeControl(new Canvas { ClipToBounds = true });
                e.NewElement.ChildAdded += OnChildrenChanged;
                e.NewElement.ChildRemoved += OnChildrenChanged;
                UpdateChildren();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Element is Label)
                UpdateText();
            else if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName || e.PropertyName == nameof(FlyoutPage.Detail))
                UpdateChildren();
        }

        void OnChildrenChanged(object sender, ElementEventArgs e) => UpdateChildren();

        void UpdateText()
        {
            var label = (Label)Element;
            var text = (TextBlock)Control;
            text.Text = label.Text ?? label.FormattedText?.ToString();
            text.FontSize = label.FontSize > 0 ? label.FontSize : 14;
            if (label.TextColor != Color.Default)
                text.Foreground = label.TextColor.ToBrush();
            text.TextAlignment = label.HorizontalTextAlignment == TextAlignment.Center ? System.Windows.TextAlignment.Center
                : label.HorizontalTextAlignment == TextAlignment.End ? System.Windows.TextAlignment.Right : System.Windows.TextAlignment.Left;
        }

        IEnumerable<VisualElement> VisualChildren()
        {
            if (Element is NavigationPage navigation)
                return new[] { navigation.CurrentPage }.Where(p => p != null);
            if (Element is FlyoutPage flyout)
                return new[] { flyout.Detail }.Where(p => p != null);
            return ((IElementController)Element).LogicalChildren.OfType<VisualElement>();
        }

        void UpdateChildren()
        {
            var canvas = (Canvas)Control;
            foreach (var child in _children)
                child.PropertyChanged -= OnChildPropertyChanged;
            _children.Clear();
            canvas.Children.Clear();
            foreach (var child in VisualChildren())
            {
                var native = RendererStore.GetOrCreateRenderer(child)?.GetNativeElement();
                if (native == null)
                    continue;
                (native.Parent as Panel)?.Children.Remove(native);
                canvas.Children.Add(native);
                _children.Add(child);
                child.PropertyChanged += OnChildPropertyChanged;
                Place(child, native);
            }
        }

        void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.XProperty.PropertyName || e.PropertyName == VisualElement.YProperty.PropertyName
                || e.PropertyName == VisualElement.WidthProperty.PropertyName || e.PropertyName == VisualElement.HeightProperty.PropertyName)
            {
                var child = (VisualElement)sender;
                var native = RendererStore.GetRenderer(child)?.GetNativeElement();
                if (native != null)
                    Place(child, native);
            }
        }

        static void Place(VisualElement child, FrameworkElement native)
        {
            Canvas.SetLeft(native, child.X);
            Canvas.SetTop(native, child.Y);
            native.Width = child.Width >= 0 ? child.Width : double.NaN;
            native.Height = child.Height >= 0 ? child.Height : double.NaN;
        }
    }
}
