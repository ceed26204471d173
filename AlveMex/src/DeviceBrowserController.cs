using System;
using Xamarin.Forms;
using AlveMex.App;
using AlveMex.App.PropertyControllers;
using AlveMex.App.Views;

sealed class DeviceBrowserController : ViewController
{
    bool needContentUpdate;

    public DeviceBrowserController(double colWidth, double rowHeight, double spacingH, double spacingV) : base(new DeviceBrowserElement(colWidth, rowHeight, spacingH, spacingV))
    {
        AddProperty("DeviceGroup", new StringPropertyController(DeviceBrowserElement.DeviceGroupProperty));
        AddProperty("Group", new StringPropertyController(DeviceBrowserElement.GroupProperty));
        AddProperty("HorizontalContentAlignment", new HorizontalContentAlignmentPropertyController(DeviceBrowserElement.HorizontalContentAlignmentProperty));
        AddProperty("VerticalContentAlignment", new VerticalContentAlignmentPropertyController(DeviceBrowserElement.VerticalContentAlignmentProperty));

        GetDeviceGroup().IsDirtyChanged += ModelUpdated;
    }

    public DeviceBrowserElement GetDeviceGroup() => (DeviceBrowserElement)base.View;

    /// <summary>
    /// Update may arrive off the UI thread, so the content refresh is marshalled to the main thread
    /// and only happens while the element is loaded.
    /// </summary>
    void ModelUpdated(object sender, EventArgs e)
    {
        if (IsLoaded && GetDeviceGroup().IsDirty)
        {
            Device.BeginInvokeOnMainThread(() => GetDeviceGroup().UpdateView());
        }
    }

    protected override void OnLoaded(EventArgs e)
    {
        base.OnLoaded(e);

        if (GetDeviceGroup().IsDirty)
        {
            // The group's devices are fetched once, on the first dirty load; later loads only
            // refresh the content.
            if (!needContentUpdate)
            {
                needContentUpdate = true;

                GetDeviceGroup().UpdateItems();
            }

            GetDeviceGroup().UpdateView();
        }
    }
}
