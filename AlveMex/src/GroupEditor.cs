/*
 * Lets the user edit one device group. The group's device list can change in two ways: devices can
 * be added through a searchable multi-select dialog, and a device can be opened in its own editor.
 * Items added in the dialog go straight into the group's Devices and are persisted at once with
 * SaveRoomsFileForNormal. Save and Delete only persist, or detach the group from its collection
 * and persist. The static entry points swallow every exception, so a failure closes the flow
 * silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using AlveMex.Data;
using AlveMex.App;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;
using Device = AlveMex.Data.Device;

sealed class GroupEditor : DefaultEditor
{
	/// <summary>
	/// Kept next to GroupCollection so that Delete can remove exactly this instance from the
	/// collection that owns it.
	/// </summary>
	Group Group;
	GroupCollection GroupCollection;

	public GroupEditor(GroupCollection groupCollection, Group group) : base(group)
	{
		GroupCollection = groupCollection;
		Group = group;
	}

	/// <summary>
	/// A null group returns without showing anything. The editor opens with a delete button and no
	/// name entry.
	/// </summary>
	public static async void EditGroup(GroupCollection groupCollection, Group group)
	{
		try
		{
			if (group == null)
				return;

			await App.Current.Manager.ShowEditor(
				new GroupEditor(groupCollection, group),
				new EditorOptions { IsDeleteButtonVisible = true, IsNameEntryVisible = false });
		}
		catch
		{
		}
	}

	/// <summary>
	/// The cancellation token is ignored; the dialog runs fire-and-forget through AddDevices.
	/// </summary>
	void OnAddItemClicked(CancellationToken cancellationToken)
	{
		AddDevices();
	}

	void OnItemClicked(object o)
	{
		EditDevice(o);
	}

	public override string Title => "Group";

	public override bool AlertIfChangesOnBack => true;

	public override Task Delete(CancellationToken cancellationToken)
	{
		GroupCollection.Groups.Remove(Group);
		App.Current.Manager.SaveRoomsFileForNormal();
		return Task.FromResult(0);
	}

	/// <summary>
	/// Always reports success, because the group object is edited in place and only needs
	/// persisting.
	/// </summary>
	public override Task<bool> Save(CancellationToken cancellationToken)
	{
		App.Current.Manager.SaveRoomsFileForNormal();
		return Task.FromResult(true);
	}

	public async void AddDevices()
	{
		await ShowAddDevicesDialog(Group);
	}

	/// <summary>
	/// When no source has any device and there are no scenes, this goes directly to the add-device
	/// page instead of showing an empty picker.
	/// </summary>
	public static async Task ShowAddDevicesDialog(Group group)
	{
		try
		{
			if (!Devices.Current.Sources.SelectMany(s => s.Devices).Concat<IDevice>(Scenes.Current.Items).Any())
			{
				AddDevicePage.OpenAddDevicePage(group);
				return;
			}

			var candidates = new List<IDevice>();
			foreach (BaseDeviceSource source in Devices.Current.Sources)
			{
				IEnumerable<string> groupMembers;
				// Sources other than HomeAssistant contribute the member ids of their
				// DeviceGroups, so that plain devices already covered by such a group are not
				// offered separately.
				if (source is HomeAssistant)
					groupMembers = null;
				else
					groupMembers = source?.Devices?.OfType<DeviceGroup>().SelectMany(g => g.GetMembersArray());

				foreach (Device device in source.Devices)
				{
					bool isGroupMember = device.GetType() == typeof(Device) && groupMembers != null && groupMembers.Contains(device.Id);
					bool alreadyAdded = group.Devices.Where(d => d.DeviceName == device.Name).Any();
					if (!isGroupMember && !alreadyAdded)
						candidates.Add(device);
				}
			}

			foreach (Scene scene in Scenes.Current.Items)
			{
				if (!group.Devices.Where(d => d.DeviceName == scene.Name).Any())
					candidates.Add(scene);
			}

			var allDevices = candidates.OrderBy(d => d.DisplayName).ToArray();

			// Every candidate is already in the group, so the user is offered the add-device page
			// instead.
			if (allDevices.Length == 0)
			{
				if (await AppManagerBase.Current.DisplayAlert("", "All existing devices have already been added to this group. Would you like to add a new device?", "Yes", "No") == true)
					AddDevicePage.OpenAddDevicePage(group);
				return;
			}

			var filteredDevices = new ExtendedObservableCollection<IDevice>();
			filteredDevices.AddRange(allDevices);

			// This is the text the search box matches against. WPF switches it to Name so that the
			// filter agrees with the Name-based template used there.
			Func<IDevice, string> func = (d) => d.DisplayName;
			Color backgroundColor;
			InputView searchBar;
			SelectableItemsView listView;

			if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
			{
				// iOS 13 and later use the theme colour; older iOS versions fall back to black.
				backgroundColor = 
					Xamarin.Essentials.DeviceInfo.Version.Major >= 13 ? 
					Theme.ForegroundColor : 
					Color.Black;
				searchBar = new SearchBar();
				listView = new ExtendedListView { 
					RowHeight = 44, 
					ItemTemplate = BindingTemplates.GroupItemTemplate("DisplayName", backgroundColor)
				};
			}
			else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.WPF)
			{
				backgroundColor = Color.Black;
				searchBar = new Entry();
				listView = LayoutHelpers.LayoutGroup(35);
				listView.ItemTemplate = BindingTemplates.GroupItemTemplateSimple("Name", backgroundColor);
				func = (d) => d.Name;
			}
			else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
			{
				var PlaceholderColor = Theme.ForegroundColor.MultiplyAlpha(0.7);
				backgroundColor = Theme.ForegroundColor;

				searchBar = new SearchBar { CancelButtonColor = PlaceholderColor, PlaceholderColor = PlaceholderColor };
				searchBar.Margin = new Thickness(2, 0, 18, 0);

				listView = LayoutHelpers.LayoutGroup(40);
				listView.ItemTemplate = BindingTemplates.GroupItemTemplateThemed("DisplayName", backgroundColor);
				listView.Margin = new Thickness(18, 0);
				listView.WidthRequest = 400;
			}
			else
			{
				backgroundColor = Theme.ForegroundColor;
				searchBar = new Entry();
				listView = LayoutHelpers.LayoutGroup(44);
				listView.ItemTemplate = BindingTemplates.GroupItemTemplate("DisplayName", backgroundColor);
			}
			listView.SelectionMode = SelectionMode.Multiple;
			listView.BackgroundColor = Color.Transparent;
			listView.ItemsSource = filteredDevices;

			searchBar.TextColor = backgroundColor;
			searchBar.Placeholder = "Search";
			// Matching is a case-insensitive substring test, so "kit" keeps "Kitchen Light". An
			// empty box restores the full sorted list.
			searchBar.TextChanged += (s, e) =>
			{
				var dev = filteredDevices;
				var items = !string.IsNullOrEmpty(searchBar.Text) ? allDevices.Where(d => func(d).IndexOf(searchBar.Text, StringComparison.CurrentCultureIgnoreCase) >= 0).ToArray() : allDevices;
				// The collection is only rebuilt when the filtered result actually differs, and
				// the rebuild is wrapped in BeginUpdate/EndUpdate.
				if (!AreSame(dev, items))
				{
					filteredDevices.BeginUpdate();
					filteredDevices.Clear();
					filteredDevices.AddRange(items);
					filteredDevices.EndUpdate(true);
				}
			};

			var content = new Grid();
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			content.Children.Add(searchBar, 0, 0);
			content.Children.Add(listView, 0, 1);

			// Only OK adds the selected items. Each one is stored under its Name together with the
			// device object itself, and the rooms file is then saved once.
			if (await AppManagerBase.Current.DisplayFormsAlert("Add Devices", "OK", "Cancel", content))
			{
				foreach (IDevice d in listView.SelectedItems.Cast<IDevice>())
				{
					group.Devices.Add(new GroupDevice { DeviceName = d.Name, Device = d });
				}
				AppManagerBase.Current.SaveRoomsFileForNormal();
			}

			listView = null;
		}
		catch
		{

		}
	}

	/// <summary>
	/// Order-sensitive and uses Equals per element. For example, [A,B] against [B,A] is false, and
	/// lists of different lengths are false without comparing any elements.
	/// </summary>
	static bool AreSame(IList<IDevice> first, IList<IDevice> second)
	{
		if (first.Count != second.Count)
			return false;

		for (int n = 0; n < second.Count; n++)
		{
			var s = first[n];
			var a = second[n];

			if (!s.Equals(a))
				return false;
		}
		return true;
	}

	public override ListViewParameters GetListViewParameters(string subPath)
	{
		return new ListViewParameters
		{
			AddItemClicked = OnAddItemClicked,
			ItemClicked = OnItemClicked,
			NamePath = "DisplayName",
			IconPath = "Icon",
			AddButtonText = "Add a device"
		};
	}

	/// <summary>
	/// Icon and Image are always hidden, and reordering is offered only on WPF. Every other
	/// sub-path keeps the caller's default b.
	/// </summary>
	public override bool IsVisible(string subPath, bool b)
	{
		switch (subPath)
		{
			case "Icon":
			case "Image":
				return false;
			case "CanReorderItems":
				return Xamarin.Forms.Device.RuntimePlatform == "WPF";
			default:
				return b;
		}
	}

	/// <summary>
	/// A name is rejected if any other group in any collection already uses it. Exclusion is by
	/// reference, so keeping this group's current name passes.
	/// </summary>
	public override bool ValidateName(string value)
	{
		if (Groups.Current.Collections.SelectMany(d => d.Groups).Where((d) => d != Group).Where(g => g.Name == value).Count() > 0)
			return false;
		return true;
	}

	private async void EditDevice(object o)
	{
		try
		{
			var device = o as GroupDevice;
			if (device == null)
				return;
			// A GroupDevice whose device could not be resolved gets a placeholder named "Unknown",
			// so the device editor always receives an object. The placeholder stays assigned
			// afterwards.
			if (device.Device == null)
				device.Device = new Device { DisplayName = "Unknown" };

			await DeviceHub.GetInstance().GetAppManager().ShowEditor(
					new DeviceEditor3(Group, device, device.Device),
					new EditorOptions { IsDeleteButtonVisible = true, IsNameEntryVisible = false });
		}
		catch
		{
		}
	}
}
