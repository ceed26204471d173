/*
 * Shows one group's devices in a grid browser, with a hint label that appears when the browser is
 * empty. The constructor picks tile width and column count from the screen width, binds the title
 * and background to the group, and adds Add and Edit toolbar items. Appearing and Disappearing set
 * an attached shown flag. The browser redraws when the page appears, or when it turns dirty while
 * the page is shown.
 */
using AlveMex.Data;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Action = System.Action;
using Binding = Xamarin.Forms.Binding;
using Device = Xamarin.Forms.Device;
using Grid = Xamarin.Forms.Grid;

namespace AlveMex.App.Views
{
	class HRGroupPage : ContentPage
	{
		private bool _initialDataLoaded;
		private DeviceBrowserElement _deviceBrowser;
        private ExtendedLabel        _emptyBrowserLabel;

		internal Group Data { get; }

		private void Page_Appearing(object sender, EventArgs e)
		{
			// OnIsDirtyChanged reads this flag, so a browser that turns dirty while the page is
			// hidden waits for the next appearance to redraw.
			SetValue(PageAttachedProperties.IsShownProperty, true);
            VisualElementAttachedProperties.UpdateActualIsVisible(this);

            if (_deviceBrowser.IsDirty)
            {
                // Items are loaded only on the first appearance that finds the browser dirty;
                // later appearances only redraw the view.
                if (!_initialDataLoaded)
                {
                    _initialDataLoaded = true;
                    _deviceBrowser.UpdateItems();
                }
                _deviceBrowser.UpdateView();
            }
		}

		private void Page_Disappearing(object sender, EventArgs e)
		{
			SetValue(PageAttachedProperties.IsShownProperty, false);
            VisualElementAttachedProperties.UpdateActualIsVisible(this);
		}
        
        /// <summary>
        /// On WPF the width comes from the simulator profile; on other platforms it is the device's
        /// scaled screen width.
        /// </summary>
        private double GetScreenWidth()
        {
            if (Device.RuntimePlatform == "WPF")
            {
                // Using the simulator resolution as a reference
                return DesignerSettings.Current.SimulatorProfile.Width;
            }

            return Device.Info.ScaledScreenSize.Width;
        }

		public HRGroupPage(Group group)
		{
			Disappearing += Page_Disappearing;
			Appearing    += Page_Appearing;
            BackgroundColor = Color.Transparent;

			Data = group;
            
            double screenWidth = GetScreenWidth();

            int    numColumns;
            int    itemWidth;
            // For example, a 390-wide screen passes the 375 check and gets 168-wide items in 6
            // columns, while anything under 360 gets 158-wide items in 2 columns.
            if (screenWidth >= 410)
            {
                itemWidth   = 184;
                numColumns = 6;
            }
            else if (screenWidth >= 375)
            {
                itemWidth   = 168;
                numColumns = 6;

            }
            else if (screenWidth >= 360)
            {
                itemWidth   = 165;
                numColumns = 6;
            }
            else
            {
                itemWidth   = 158;
                numColumns = 2;
            }

            _deviceBrowser = new DeviceBrowserElement(itemWidth, 140, numColumns, numColumns);
			_deviceBrowser.Group    = group.Name;

			// Lets the browser ask for a redraw while the page is already visible.
			_deviceBrowser.IsDirtyChanged                 += OnIsDirtyChanged;

            _deviceBrowser.HorizontalOptions = LayoutOptions.Center;
            _deviceBrowser.VerticalOptions   = LayoutOptions.Center;
            _deviceBrowser.Margin = new Thickness(0, 1, 0, 0);

            _emptyBrowserLabel = new ExtendedLabel            
            {
                FontSize          = 15,
                Text              = "Click the '+' button on the top right to add devices to this group.",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions   = LayoutOptions.Center,
                TextColor         = Theme.ForegroundColor,
                TextWrapping      = TextWrapping.Wrap,
                Margin            = new Thickness(30)
            };
            // The label's visibility follows the browser's IsEmpty, so the hint shows only when
            // the group has no devices.
            _emptyBrowserLabel.SetBinding(IsVisibleProperty, new Binding(nameof(DeviceBrowserElement.IsEmpty)) { Source = _deviceBrowser });

            // The title and background bindings below resolve against the group.
            BindingContext = group;

			//******************************************
			// Title binding
			//******************************************
			this.SetBinding(TitleProperty, "DisplayName");

			//******************************************
			// Background binding
			//******************************************
			this.SetBinding(PageAttachedProperties.BackgroundImageProperty, new Binding("BackgroundImage", converter: new BackgroundImageConverter()));

			//******************************************
			// Content layout
			//******************************************
			Grid content = new Grid();
			content.HorizontalOptions = LayoutOptions.Fill;
			content.VerticalOptions = LayoutOptions.Fill;
			// Both children sit in the grid's single cell, so the centered label is drawn over the
			// browser.
			content.Children.Add(_deviceBrowser);
            content.Children.Add(_emptyBrowserLabel);

            Content = content;

            // '+' adds devices to the group, Edit opens the group's editor (its name, icon and devices).
            ToolbarItems.Add(Pages.ControlFactory.CreateToolbarItem("Add", FontSymbol.Add, async () => await GroupEditor.AddDevicesToGroup(group)));
            // Edit passes the first collection that contains this group, or null if none does.
            ToolbarItems.Add(Pages.ControlFactory.CreateToolbarItem("Edit", FontSymbol.Edit, () =>
                GroupEditor.EditGroup(Groups.Current.Collections.FirstOrDefault(c => c.Groups?.Contains(group) == true), group)));
		}
		private void OnIsDirtyChanged(object sender, EventArgs e)
		{
			// The redraw needs both the page to be shown and the browser to still be dirty; it is
			// then posted to the main thread.
			if ((bool)GetValue(PageAttachedProperties.IsShownProperty) && _deviceBrowser.IsDirty)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					_deviceBrowser.UpdateView();
				});
			}
		}
	}
}
