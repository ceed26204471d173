// Stand-in for Xamarin.Forms.Platform.WPF: renderer bases that host a native WPF control for a Forms element.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.WPF
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }
        FrameworkElement GetNativeElement();
        void SetElement(VisualElement element);
        SizeRequest GetDesiredSize(double widthConstraint, double heightConstraint);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>
    /// Sits in the WPF tree and shows Control as its content; element property changes reach
    /// OnElementPropertyChanged.
    /// </summary>
    public class VisualElementRenderer<TElement, TNativeElement> : ContentControl, IVisualElementRenderer
        where TElement : VisualElement
        where TNativeElement : FrameworkElement
    {
        bool _disposed;

        public TElement Element { get; private set; }

        public TNativeElement Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        protected virtual bool PreventGestureBubbling { get; set; }

        public FrameworkElement GetNativeElement() => this;

        public void SetElement(VisualElement element)
        {
            TElement oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;

            Element = (TElement)element;
            if (Element != null)
            {
                Element.PropertyChanged += OnElementPropertyChanged;
                RendererStore.SetRenderer(Element, this);
            }

            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
                UpdateBackgroundColor();
            else if (e.PropertyName == VisualElement.BackgroundProperty.PropertyName)
                UpdateBackground();
            else if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
                Visibility = Element.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            else if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
                IsEnabled = Element.IsEnabled;
        }

        protected void SetNativeControl(TNativeElement control)
        {
            Control = control;
            Content = control;
            UpdateBackgroundColor();
            UpdateBackground();
        }

        protected virtual void UpdateBackgroundColor()
        {
            if (Control is System.Windows.Controls.Control control && Element != null)
                control.Background = Element.BackgroundColor.ToBrush();
        }

        protected virtual void UpdateBackground()
        {
            if (Control is System.Windows.Controls.Control control && Element?.Background is Xamarin.Forms.SolidColorBrush brush)
                control.Background = brush.Color.ToBrush();
        }

        public virtual SizeRequest GetDesiredSize(double widthConstraint, double heightConstraint)
        {
            if (Control == null)
                return new SizeRequest();

            Control.Measure(new System.Windows.Size(widthConstraint, heightConstraint));
            return new SizeRequest(new Size(Math.Ceiling(Control.DesiredSize.Width), Math.Ceiling(Control.DesiredSize.Height)));
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (PreventGestureBubbling)
                e.Handled = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            _disposed = true;

            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                RendererStore.SetRenderer(Element, null);
            }
            Content = null;
        }
    }

    public class ViewRenderer<TElement, TNativeElement> : VisualElementRenderer<TElement, TNativeElement>
        where TElement : View
        where TNativeElement : FrameworkElement
    {
    }

    /// <summary>
    /// The control made by CreateControl gets the page as its DataContext, so its bindings read
    /// the page's properties.
    /// </summary>
    public abstract class MultiPageRenderer<TPage> : VisualElementRenderer<TPage, System.Windows.Controls.Control>
        where TPage : Page
    {
        protected abstract System.Windows.Controls.Control CreateControl();

        protected override void OnElementChanged(ElementChangedEventArgs<TPage> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                    SetNativeControl(CreateControl());
                Control.DataContext = e.NewElement;
            }
        }
    }

    public class ViewToRendererConverter : IValueConverter
    {
        /// <summary>
        /// Gives the renderer registered for the element's type (else the plain DefaultRenderer),
        /// bound to the element; null when the value is no VisualElement.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is VisualElement element ? RendererStore.GetOrCreateRenderer(element)?.GetNativeElement() : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public static class VisualElementExtensions
    {
        public static void DisposeRenderer(this VisualElement element)
        {
            RendererStore.GetRenderer(element)?.Dispose();
        }
    }

    static class RendererStore
    {
        static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(RendererStore), null);

        internal static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);

        internal static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => element.SetValue(RendererProperty, renderer);

        internal static IVisualElementRenderer GetOrCreateRenderer(VisualElement element)
        {
            var renderer = GetRenderer(element);
            if (renderer == null)
            {
                renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element) ?? new DefaultRenderer();
                renderer?.SetElement(element);
            }
            return renderer;
        }
    }
}
