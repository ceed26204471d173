/*
 * WPF container for one item of a Xamarin.Forms CollectionView. The item arriving as DataContext
 * becomes a VisualElement, either directly or through the collection's ItemTemplate or template
 * selector. It is stored in the Element dependency property and rendered into Content through
 * ViewToRendererConverter. The owning CollectionView is found on the first measure by walking up
 * the visual tree to a CollectionViewRenderer. Data items arriving before that are held in
 * _preMeasueElement and converted on the next measure. Measured heights are stored on the
 * CollectionView through ItemHeightProperty, so items still without content can reuse them.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using CollectionView = Xamarin.Forms.CollectionView;
using DataTemplateSelector = Xamarin.Forms.DataTemplateSelector;
using Size = System.Windows.Size;

namespace AlveMex.Forms.Platform.WPF
{
    public class CollectionViewItem : ContentControl
    {
        /// <summary>
        /// The change callback unsubscribes from the old element and binds the new one; old or new
        /// values that are not VisualElements arrive as null.
        /// </summary>
        public static readonly DependencyProperty ElementProperty =
            DependencyProperty.Register(nameof(Element), typeof(object), typeof(CollectionViewItem), new PropertyMetadata(null, (s, e) => ((CollectionViewItem)s).Element_PropertyChanged(e.OldValue as VisualElement, e.NewValue as VisualElement)));

        /// <summary>
        /// Set on the Forms CollectionView, not on this item, so all items of one collection share
        /// it; -1 means no height has been recorded yet.
        /// </summary>
        internal static readonly BindableProperty ItemHeightProperty = BindableProperty.Create("AvailableHeight", typeof(double), typeof(CollectionView), -1.0, Xamarin.Forms.BindingMode.OneWay);

        private static readonly ViewToRendererConverter ViewToRendererConverter = new ViewToRendererConverter();

        /// <summary>
        /// Kept in a field so the same delegate instance can be removed from the old element later.
        /// </summary>
        private readonly PropertyChangedEventHandler _changePropertyChangedHandler;
        private CollectionViewRenderer _collectionViewRenderer;
        private CollectionView _formsElement;
        /// <summary>
        /// Set on the first measure that finds a visual parent, even when no CollectionViewRenderer
        /// is found. After that, data items are converted at once instead of being deferred.
        /// </summary>
        private bool _useSourceForSizeRequest;
        private object _preMeasueElement;

        public CollectionViewItem()
        {
            DataContextChanged += OnDataContextChanged;

            _changePropertyChangedHandler = OnChildPropertyChanged;
        }

        public VisualElement Element
        {
            get { return (VisualElement)GetValue(ElementProperty); }
            set { SetValue(ElementProperty, value); }
        }

        protected FrameworkElement ElementContent => (FrameworkElement)Content;

        protected override Size MeasureOverride(Size availableSize)
        {
            if (!_useSourceForSizeRequest)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                if (parent != null)
                {
                    _formsElement = GetFormsElement(parent);
                    _useSourceForSizeRequest = true;
                }
            }

            var formsElement = _formsElement;
            // A data item that arrived before the first measure is converted here, after
            // _formsElement is known, because building it from the ItemTemplate needs the
            // CollectionView.
            if (_preMeasueElement != null)
            {
                OnElementChanged(_preMeasueElement);
                _preMeasueElement = null;
            }
            // Content == native control, will be null if the element has not been set or it failed to convert when the view is being rendered
            if (Content == null)
            {
                // Without content, the height recorded by an earlier item is reused: if another
                // item measured 60, this returns (availableWidth, 60). With no record (-1) or no
                // collection, a fixed 0x44 size is returned.
                if (formsElement != null)
                {
                    double availableHeight = (double)formsElement.GetValue(ItemHeightProperty);
                    if (availableHeight > -1)
                        return new Size(availableSize.Width, availableHeight);
                }

                return new Size(0, 44);
            }
            var measure = base.MeasureOverride(availableSize);
            // Keep track of the available height so that it stays the same across all collectionview items
            if (formsElement != null)
                formsElement.SetValue(ItemHeightProperty, measure.Height);
            return measure;
        }

        /// <summary>
        /// Walks up the visual tree to the nearest CollectionViewRenderer, keeps it for
        /// BindElement, and returns its Forms element, or null if none is found.
        /// </summary>
        private CollectionView GetFormsElement(DependencyObject parent)
        {
            while (parent != null)
            {
                if (parent is CollectionViewRenderer collectionViewRenderer)
                {
                    _collectionViewRenderer = collectionViewRenderer;
                    return collectionViewRenderer.Element;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }

        void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;

            // A VisualElement can be used at once. Other data items need the CollectionView's
            // template, so before the first measure they are deferred.
            if (_useSourceForSizeRequest || e.NewValue is VisualElement)
            {
                OnElementChanged(e.NewValue);
            }
            else if (e.NewValue != null)
            {
                _preMeasueElement = e.NewValue;
            }
        }

        private void OnElementChanged(object sender)
        {
            var visualElement = sender as VisualElement;
            if (visualElement != null)
            {
                Element = visualElement;
                return;
            }

            // Skips rebuilding when the current element is already bound to this same data item.
            if (Element?.BindingContext == sender)
                return;

            // If a Forms collection was specified, try to create its ItemTemplate
            if (_formsElement is CollectionView collectionView)
            {
                var itemTemplate = collectionView.ItemTemplate;
                var item = sender;

                // A template selector is resolved to a concrete template for this particular item.
                if (itemTemplate is DataTemplateSelector dataTemplateSelector)
                    itemTemplate = dataTemplateSelector.SelectTemplate(item, collectionView);

                if (itemTemplate != null)
                {
                    visualElement = itemTemplate.CreateContent() as VisualElement;
                    // The collection becomes the view's parent and the item becomes its inherited
                    // binding context, so the template's bindings resolve against the item.
                    visualElement.Parent = collectionView;
                    BindableObject.SetInheritedBindingContext(visualElement, item);
                }
            }

            // When no template could be applied, Element becomes null. The callback then only
            // unsubscribes the old element, and Content keeps its previous value.
            Element = visualElement;
        }

        private void Element_PropertyChanged(VisualElement oldValue, VisualElement newValue)
        {
            if (oldValue != null)
            {
                oldValue.PropertyChanged -= _changePropertyChangedHandler;
            }

            if (newValue != null)
            {
                BindElement(newValue);
                newValue.PropertyChanged += _changePropertyChangedHandler;
            }
        }

        /// <summary>
        /// Set the rendered native control to <see cref="ContentControl.Content"/>
        /// </summary>
        private void BindElement(VisualElement element)
        {
            // When a renderer was found, the element is added to its cache before being converted.
            _collectionViewRenderer?.AddVisualElementToCache(element);

            // Convert Xamarin.Forms concepts to the respective platform implementation, just like the regular platform hosts do for their rendered Xamarin.Forms.View
            Content = ViewToRendererConverter.Convert(element, null, null, null);
            (Content as FrameworkElement).DataContext = element;
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FrameworkElementAutomationPeer(this);
        }
    }
}
