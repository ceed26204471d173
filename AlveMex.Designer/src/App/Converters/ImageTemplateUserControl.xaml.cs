/*
 * Supplies an editable combo box as the property-grid editor for the page and template properties
 * of devices, groups, scenes, tabs and navigation items. Each time it gains focus it refills its
 * items from the application's navigation page list. Typed text ending in ".tmp" prompts the view
 * model to check whether a navigation item's page changed.
 */
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex;
using AlveMex.Data;

namespace App.Converters
{
	[PropertyEditor(typeof(Device), nameof(Device.DetailsTemplate))]
	[PropertyEditor(typeof(Device), nameof(Device.TileTemplate))]
	[PropertyEditor(typeof(DeviceGroup), nameof(DeviceGroup.DetailsTemplate))]
	[PropertyEditor(typeof(DeviceGroup), nameof(DeviceGroup.TileTemplate))]
	[PropertyEditor(typeof(DeviceScene), nameof(DeviceScene.DetailsTemplate))]
	[PropertyEditor(typeof(DeviceScene), nameof(DeviceScene.TileTemplate))]
	[PropertyEditor(typeof(Scene), nameof(Scene.DetailsTemplate))]
	[PropertyEditor(typeof(Scene), nameof(Scene.TileTemplate))]
	[PropertyEditor(typeof(Tab), nameof(Tab.Page))]
	[PropertyEditor(typeof(NavigationItem), nameof(NavigationItem.Page))]
	public sealed partial class PageSelectorBox : ComboBoxBase
	{
		public PageSelectorBox()
		{
			InitializeComponent();
			GotFocus += SomeControl_GotFocus ;
			// The combo box raises no TextChanged of its own, so this catches the routed
			// TextChanged event bubbling up from the inner text box of the editable combo box.
			AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(Binding_TextChanged));
		}

		void SomeControl_GotFocus(object sender, RoutedEventArgs e)
		{
			// IsEditable="True" Combobox
			ItemsSource = (string[]) AppViewModel.Current.NavigatePages.Clone();
		}

		void Binding_TextChanged(object sender, TextChangedEventArgs e)
		{
			// freeze workaround.
			if (Text != null && Text.EndsWith(".tmp"))
			{
				// This will notify propertygrid to content changed
				AppViewModel.Current.CheckIfNavigationItemPageChanged();
			}
		}
	}
}
