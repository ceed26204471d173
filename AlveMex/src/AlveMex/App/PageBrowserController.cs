/*
 * Shows one named page at a time inside a PageBrowserElement, building each page's controller on
 * first use and caching it by name. A change to the element's Page property drives Navigate. A
 * change to Device, or to the enclosing context's DeviceContext, recomputes this browser's device
 * context, which is pushed to every cached page. Visibility changes on the element are forwarded
 * so that only the displayed page reports itself as actually visible.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using AlveMex.App.PropertyControllers;
using AlveMex.App.Views;
using AlveMex.Data;
using Xamarin.Forms;

namespace AlveMex.App
{
    internal class PageBrowserController : ViewController
    {
        private PageViewerController _currentController;
        private string _currentPage;
        private string _parentContext;
        private string _deviceContext;
        private readonly object _lock = new object();
        /// <summary>
        /// Page controllers by page name. Navigate only adds to this cache, so a revisited page
        /// keeps its controller and every page built so far receives device context updates.
        /// </summary>
        private Dictionary<string, PageViewerController> _pages = new Dictionary<string, PageViewerController>();

        private PageBrowserElement _view => (PageBrowserElement)Element;

        public PageBrowserController()
            : base(new PageBrowserElement())
        {
            AddProperty(nameof(_view.Page), new StringPropertyController(PageBrowserElement.PageProperty));
            AddProperty(nameof(_view.Device), new StringPropertyController(PageBrowserElement.DeviceProperty));
            _view.PropertyChanged += _view_PropertyChanged;
        }

        private void _view_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElementAttachedProperties.ActualIsVisibleProperty.PropertyName)
                UpdateActualIsVisibleOnChildren();
            else if (e.PropertyName == PageBrowserElement.PageProperty.PropertyName)
                Navigate();
            else if (e.PropertyName == PageBrowserElement.DeviceProperty.PropertyName)
                UpdateDeviceContext();
        }

        private PageViewerController CreatePage(string pageName)
        {
            // Any exception thrown while building the page is caught by Navigate's try block and
            // shown as a toast.
            var data = PageCreator.GetPageData(pageName) as IContentControl;
            ContentControlBuilder builder = new ContentControlBuilder(data);
            var controller = builder.PageController;
            // A new page starts with the browser's current context; later changes reach it through
            // the DeviceContext setter.
            controller.DeviceContext = DeviceContext;
            return controller;
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public object FindName(string name)
        {
            // Names resolve only among the children of the page currently shown, so every lookup
            // returns null until a navigation succeeds.
            if (_currentController != null)
                return _currentController.FindChild(name);
            else
                return null;
        }

        internal string DeviceContext
        {
            get => _deviceContext;
            set
            {
                if (_deviceContext != value)
                {
                    _deviceContext = value;
                    if (_pages != null)
                    {
                        foreach (var child in _pages)
                            child.Value.DeviceContext = _deviceContext;
                    }
                }
            }
        }

        internal override void SetPageController(ContextControllerBase pageController)
        {
            base.SetPageController(pageController);
            // From here on, each change to the enclosing context's DeviceContext is copied into
            // _parentContext and re-evaluated.
            ContextController.DeviceContextChanged += DeviceContextController_DeviceContextChanged;
        }

        private void DeviceContextController_DeviceContextChanged(object sender, System.EventArgs e)
        {
            _parentContext = ContextController?.DeviceContext;
            UpdateDeviceContext();
        }

        private void UpdateDeviceContext()
        {
            // An explicit Device on the element takes priority, and a null or empty Device falls
            // back to the parent context. For example, Device "" with parent "Boiler" gives
            // "Boiler".
            if (!string.IsNullOrEmpty(_view.Device))
                DeviceContext = _view.Device;
            else
                DeviceContext = _parentContext;
        }

        private void Navigate()
        {
            lock (_lock)
            {
                string page = _view.Page;
                // Setting the page that is already shown does nothing, so there is no rebuild and
                // no content swap.
                if (page == _currentPage)
                    return;
                // A null or empty page name leaves the current page displayed.
                if (!string.IsNullOrEmpty(page))
                {
                    try
                    {
                        // If CreatePage throws, nothing is added to the cache, so a later
                        // navigation to that name tries to build it again.
                        if (!_pages.ContainsKey(page))
                            _pages.Add(page, CreatePage(page));
                        // _currentPage is updated only after the controller exists, so a failed
                        // build leaves the previous page shown and current.
                        _currentPage = page;
                        _currentController = _pages[page];
                        _view.Content = _currentController.Control;
                        // This must run after Content is swapped, because each page's visibility
                        // depends on which page is the Content.
                        UpdateActualIsVisibleOnChildren();
                    }
                    catch (System.Exception e)
                    {
                        AppManagerBase.Current.ShowToast(e.Message);
                    }
                }
            }
        }


        private void UpdateActualIsVisibleOnChildren()
        {
            var isVisible = (bool)_view.GetValue(VisualElementAttachedProperties.ActualIsVisibleProperty);
            foreach (var controller in _pages.Values)
            {
                var control = controller.Control;
                // A page counts as visible only when the browser is visible, the page is the
                // displayed content, and its own IsVisible is true. All other cached pages are
                // marked invisible.
                var childIsVisible = isVisible && _view.Content == control && control.IsVisible;
                VisualElementAttachedProperties.UpdateActualIsVisible(control, childIsVisible);
            }
        }
    }
}
