using System;
using Xamarin.Forms;

sealed class DeviceGroupEditor : BindableRenderer
{
    bool needContentUpdate;

    public DeviceGroupEditor(double colWidth, double rowHeight, double spacingH, double spacingV) : base(new DynamicGrid(colWidth, rowHeight, spacingH, spacingV))
    {
        Add("DeviceGroup", new StringBind(DynamicGrid.DeviceGroupProperty));
        Add("Group", new StringBind(DynamicGrid.GroupProperty));
        Add("HorizontalContentAlignment", new LayoutAlignmentBind(DynamicGrid.HorizontalContentAlignmentProperty));
        Add("VerticalContentAlignment", new AlignmentConverter(DynamicGrid.VerticalContentAlignmentProperty));

        GetDeviceGroup().Update += ModelUpdated;
    }

    public DynamicGrid GetDeviceGroup() => (DynamicGrid)base.View;

    /// <summary>
    /// Update may arrive off the UI thread, so the content refresh is marshalled to the main thread
    /// and only happens once the view exists.
    /// </summary>
    void ModelUpdated(object sender, EventArgs e)
    {
        if (IsViewCreated && GetDeviceGroup().IsDirty)
        {
            Device.BeginInvokeOnMainThread(() => GetDeviceGroup().UpdateContent());
        }
    }

    protected override void OnContentChanged(EventArgs e)
    {
        base.OnContentChanged(e);

        if (GetDeviceGroup().IsDirty)
        {
            // Cells are laid out once, on the first dirty content change; later changes only
            // refresh the content.
            if (!needContentUpdate)
            {
                needContentUpdate = true;

                GetDeviceGroup().SetCells();
            }

            GetDeviceGroup().UpdateContent();
        }
    }
}
