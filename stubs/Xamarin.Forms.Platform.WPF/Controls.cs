// Stand-in for Xamarin.Forms.Platform.WPF: the list and combo box controls that the renderers host, and the CollectionView renderer.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Xamarin.Forms.Platform.WPF
{
    public class SelectorItemPreparedEventArgs : EventArgs
    {
        public SelectorItemPreparedEventArgs(DependencyObject element, object item)
        {
            Element = element;
            Item = item;
        }

        public DependencyObject Element { get; }
        public object Item { get; }
    }

    /// <summary>
    /// Raises ContainerPrepared after each item container is prepared.
    /// </summary>
    public class FormsListViewBase : System.Windows.Controls.ListView
    {
        public event EventHandler<SelectorItemPreparedEventArgs> ContainerPrepared;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ContainerPrepared?.Invoke(this, new SelectorItemPreparedEventArgs(element, item));
        }
    }

    public class FormsListView : FormsListViewBase
    {
    }

    public class FormsComboBox : ComboBox
    {
        public event EventHandler<SelectorItemPreparedEventArgs> ContainerPrepared;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ContainerPrepared?.Invoke(this, new SelectorItemPreparedEventArgs(element, item));
        }
    }

    /// <summary>
    /// Lists the CollectionView's items; the item views it creates are kept so Dispose releases
    /// their renderers.
    /// </summary>
    public class CollectionViewRenderer : ViewRenderer<CollectionView, FormsListViewBase>
    {
        readonly HashSet<VisualElement> _visualElements = new HashSet<VisualElement>();

        public void AddVisualElementToCache(VisualElement visualElement)
        {
            _visualElements.Add(visualElement);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<CollectionView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                    SetNativeControl(new FormsListViewBase());
                Control.ItemsSource = e.NewElement.ItemsSource;
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ItemsView.ItemsSourceProperty.PropertyName && Control != null)
                Control.ItemsSource = Element.ItemsSource;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var visualElement in _visualElements)
                    visualElement.DisposeRenderer();
                _visualElements.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
