/*
 * Builds the fan speed page in code. It is a single-column grid view of four fixed choices (Off,
 * Low, Medium and High), 320 wide and centered, with its selection bound to the device's FanSpeed
 * through a binding expression. The grid view sits in a grid inside a scroll viewer inside the
 * content page.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Controllers;
using AlveMex.Data;

namespace AlveMex.App
{
    internal sealed class FanSpeedPageFactory : BaseController
    {
        public FanSpeedPageFactory() {}

        public AlveMexContentPage CreateFanSpeedPage()
        {
            GridView gridView = new GridView();
            gridView.Margin = GetPadding(12, 16, 12, 0);
            gridView.ItemPadding = GetPadding(24, 0, 0, 0);
            gridView.ItemHeight = "48";
            gridView.HorizontalContentAlignment = "Left";
            gridView.VerticalSpacing = "6";
            gridView.Columns = "1";
            gridView.FontSize = "15";
            gridView.ItemBackground = AutoGenResources.GetStaticResource("ForegroundBrush2");
            gridView.SelectedValue = BaseController.CreateBinding("@Device.FanSpeed");
            gridView.Items = new System.Collections.Generic.List<ListItem>();
            gridView.Width = "320";
            gridView.VerticalAlignment = "Center";
            gridView.HorizontalAlignment = "Center";
            // Items are added in display order, and Value and Text are the same word for all four
            // options.
            gridView.Items.Add(new GridViewItem() { Value = "Off", Text = "Off" });
            gridView.Items.Add(new GridViewItem() { Value = "Low", Text = "Low" });
            gridView.Items.Add(new GridViewItem() { Value = "Medium", Text = "Medium" });
            gridView.Items.Add(new GridViewItem() { Value = "High", Text = "High" });

            Grid grid = new Grid();
            // The outer grid holds only the grid view, and its item list must be created before
            // anything is added to it.
            grid.Items = new System.Collections.Generic.List<BaseControl1>();
            grid.Items.Add(gridView);

            return new AlveMexContentPage() { Content = new ScrollViewer() { Content = grid } };
        }
    }
}
