/*
 * Shows one of several pages chosen by the bound Page name, loading each page once and keeping its
 * control for later switches. The bound Device, or when that is empty the device named by the page
 * controller's master-page-opened event, is pushed to every cached page control. Element property
 * changes drive page switches, device updates and visibility, and only the page currently shown is
 * marked actually visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using AlveMex.App.Views;
using AlveMex.Data;
using Xamarin.Forms;

internal sealed class PageBrowserBehavior : BindableRenderer
{
    private PaddingBehavior _content;
    private string _xamlPage, _defaultDeviceName, _deviceName;
    private readonly object _syncRoot = new object();
    /// <summary>
    /// One control per page name; nothing here removes entries, so switching back reuses the same
    /// instance and its state.
    /// </summary>
    private Dictionary<string, PaddingBehavior> _viewControls = new Dictionary<string, PaddingBehavior>();
    public PageBrowserBehavior() : base(new PageBrowserElement())
    {
        RegisterBinding("Page", new StringPropertyBinding(PageBrowserElement.PageProperty));
        RegisterBinding("Device", new StringPropertyBinding(PageBrowserElement.DeviceProperty));
        Element.PropertyChanged += PageBrowserController_PropertyChanged;
    }

    private PageBrowserElement Element => (PageBrowserElement)GetView();

    public object FindName(string name)
    {
        if (_content != null)
            return _content.FindName(name);
        return null;
    }

    internal string GetDevice() => _deviceName;

    /// <summary>
    /// SetDevice reaches only controls already in the cache, which is why GetControl sets the
    /// device on new ones.
    /// </summary>
    internal void SetDevice(string deviceName)
    {
        if (_deviceName != deviceName)
        {
            _deviceName = deviceName;
            if (_viewControls != null)
                foreach (var control in _viewControls)
                    control.Value.SetCurrentDevice(_deviceName);
        }
    }

    private void PageBrowserController_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == VisibilityHelper.ActualIsVisibleProperty.PropertyName)
            OnVisibilityChanged();
        else if (e.PropertyName == PageBrowserElement.PageProperty.PropertyName)
            OnXamlPageChange();
        else if (e.PropertyName == PageBrowserElement.DeviceProperty.PropertyName)
            OnDeviceChanged();
    }

    private PaddingBehavior GetControl(string xamlPage)
    {
        ContentControlHost provider = new ContentControlHost(PageLoader.GetPageDefinition(xamlPage) as IContentControl);
        PaddingBehavior control = provider.GetContent();
        control.SetCurrentDevice(GetDevice());
        return control;
    }

    internal override void ApplyParent(BehaviorBase parent)
    {
        base.ApplyParent(parent);
        // With no page controller there is no handler, so the default device stays null.
        GetPageController()?.RegisterMasterPageOpenedHandler(new EventHandler(PageController_MasterPageOpened));
    }
    private void PageController_MasterPageOpened(object sender, EventArgs e)
    {
        _defaultDeviceName = GetPageController()?.MasterPageOpenedDeviceName;
        OnDeviceChanged();
    }

    private void OnDeviceChanged()
    {
        // A non-empty bound Device overrides the default from the master page event; clearing it
        // falls back to that default.
        if (!string.IsNullOrEmpty(Element.Device))
        {
            SetDevice(Element.Device);
            return;
        }

        SetDevice(_defaultDeviceName);
    }

    private void OnXamlPageChange()
    {
        lock (_syncRoot)
        {
            string xamlpage = Element.Page;
            // Setting the same name again does nothing, and a null or empty name leaves the
            // current content in place.
            if (xamlpage == _xamlPage)
                return;
            if (string.IsNullOrEmpty(xamlpage) == false)
            {
                try
                {
                    if (!_viewControls.ContainsKey(xamlpage))
                        _viewControls.Add(xamlpage, GetControl(xamlpage));

                    // _xamlPage changes only after loading succeeds, so a page that failed is
                    // tried again when next set; on failure a toast shows the message and the old
                    // content stays.
                    _xamlPage = xamlpage;
                    _content = _viewControls[xamlpage];
                    Element.Content = _content.GetContentView();
                    OnVisibilityChanged();
                    return;
                }
                catch (Exception ex)
                {
                    AlveMex.App.AppManagerBase.Current.ShowToast(ex.Message);
                }
            }
        }

    }

    private void OnVisibilityChanged()
    {
        bool isVisible = (bool)Element.GetValue(VisibilityHelper.ActualIsVisibleProperty);
        foreach (PaddingBehavior control in _viewControls.Values)
        {
            var cont = control.GetContentView();
            // For example, a visible element showing page A marks A visible and every other cached
            // page hidden, even if their views have IsVisible true.
            bool controlVisibility = isVisible && Element.Content == cont && cont.IsVisible;
            VisibilityHelper.SetActualVisible(cont, controlVisibility);
        }
    }
}
