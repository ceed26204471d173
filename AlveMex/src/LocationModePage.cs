/*
 * Builds a page that nests a centered, single-column grid view inside a grid inside a scroll
 * viewer. The item list starts empty. Its entries come from the Device.SupportedLocationModes
 * binding, and the selection is bound two ways to Device.LocationMode.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Controllers;
using AlveMex.Data;

internal sealed class LocationModePage : BaseController
{
	public AlveMexContentPage CreatePage()
	{
		// Sizes and counts are passed as strings, and the spacing values go through GetPadding.
		var gridView1 = new AlveMex.Data.GridView
		{
			Margin = GetPadding(12, 16, 12, 0),
			ItemPadding = GetPadding(24, 0, 0, 0),
			ItemHeight = "48",
			HorizontalContentAlignment= "Left",
			VerticalSpacing = "6",
			Columns = "1",
			Items = new System.Collections.Generic.List<ListItem>
			{
			},
			FontSize = "15",
			ItemBackground = AutoGenResources.GetStaticResource("ForegroundBrush2"),
			SelectedValue = CreateBinding("@Device.LocationMode"),
            ItemsSource = CreateBinding("@Device.SupportedLocationModes"),
			Width = "320",
			VerticalAlignment = "Center",
            HorizontalAlignment = "Center",
        };
		var grid1 = new AlveMex.Data.Grid
		{
			Items = new System.Collections.Generic.List<BaseControl1>
			{
				gridView1,
			}
		};
		var scrollViewer2 = new AlveMex.Data.ScrollViewer
		{
			Content = grid1
		};
		var contentPage1 = new AlveMexContentPage
		{
			Content = scrollViewer2,
		};

		return contentPage1;
	}
}
