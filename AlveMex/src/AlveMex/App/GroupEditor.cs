/*
 * Edits a single Group that belongs to a GroupCollection, and saves the rooms file after a delete
 * or save. Deleting takes the group out of its collection before saving. The static
 * AddDevicesToGroup builds a list of the devices and scenes that are not yet in the group. It
 * shows them in a searchable, multi-select dialog laid out for each platform, then adds the chosen
 * items as GroupDevice entries and saves once. ValidateName stops two groups, across all
 * collections, from having the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveMex.Communication;
using AlveMex.Data;
using AlveMex.App.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using HomeAssistant = AlveMex.Data.HomeAssistant;
using Grid = Xamarin.Forms.Grid;
using RowDefinition = Xamarin.Forms.RowDefinition;

namespace AlveMex.App
{
	class GroupEditor : DefaultEditor
	{
        Group _sourceData;
        GroupCollection _collection;

		public override string Title => "Group";

		public override bool AlertIfChangesOnBack => true;

		public GroupEditor(GroupCollection group, Group source) : base(source)
		{
            _collection = group;
            _sourceData = source;
		}

        /// <summary>
        /// The group is removed and the file is saved at once. The cancellation token is not used.
        /// </summary>
        public override Task Delete(System.Threading.CancellationToken cancellationToken)
        {
            _collection.Groups.Remove(_sourceData);
            App.Current.Manager.SaveRoomsFileForNormal();

            return Task.FromResult(0);
        }

        public override Task<bool> Save(System.Threading.CancellationToken cancellationToken)
        {
            App.Current.Manager.SaveRoomsFileForNormal();

            return Task.FromResult(true);
        }

        /// <summary>
        /// This is async void, so no caller can see an exception; failures are caught here. A null
        /// source does nothing.
        /// </summary>
        public static async void EditGroup(GroupCollection collection, Group source)
        {
            try
            {
                if (source != null)
                {
                    await App.Current.Manager.ShowEditor(new GroupEditor
                        (collection, source), new EditorOptions { IsDeleteButtonVisible = true, IsNameEntryVisible = false });
                }
            }
            catch
            {
                // Don't crash if unable to show
            }
        }

        private async void EditDevice(object e)
        {
            try
            {
                if (e is GroupDevice groupDevice)
                {
                    // A member whose Device was not resolved gets an "Unknown" placeholder, stored
                    // back on the GroupDevice, so the device editor has an object to work on.
                    if (groupDevice.Device == null)
                    {
                        groupDevice.Device = new AlveMex.Data.Device { DisplayName = "Unknown" };
                    }
                    await DeviceService.Current.AppManager.ShowEditor(new DeviceEditorForGroup(_sourceData, groupDevice, groupDevice.Device), new EditorOptions { IsDeleteButtonVisible = true, IsNameEntryVisible = false });
                }
            }
            catch
            {
                // Don't crash if unable to show
            }
        }

        public async void AddDeviceToRoom()
        {
            await AddDevicesToGroup(_sourceData);
        }

        public static async Task AddDevicesToGroup(Group groupData)
        {
            try
            {
                // This is true when any source has a device or any scene exists. When it is false,
                // the picker would be empty, so the add-device page opens instead.
                var devices = Devices.Current.Sources.SelectMany(x => x.Devices).Concat<IDevice>(Scenes.Current.Items).Any();
                if (!devices)
                {
                    AddDevicePage.Show(groupData);
                }
                else
                {
                    var availableDevices = new List<IDevice>();
                    foreach (var deviceSource in Devices.Current.Sources)
                    {
                        IEnumerable<string> groupMembers;
                        if (deviceSource is HomeAssistant)
                            groupMembers = null; //HomeAssistant considers every device as a group!
                        else
                            groupMembers = deviceSource?.Devices?.OfType<DeviceGroup>().SelectMany(x => x.GetMembersArray()); //Get groups
                        foreach (var device in deviceSource.Devices)
                        {
                            bool isGroup = device.GetType() == typeof(AlveMex.Data.Device) && groupMembers != null && groupMembers.Contains(device.Id);
                            // A device counts as already added when a GroupDevice's DeviceName
                            // equals its Name. The check is by name, not by object.
                            bool deviceAlreadyInGroup = groupData.Devices.Where(x => x.DeviceName == device.Name).Any();
                            if (!isGroup && !deviceAlreadyInGroup)
                                availableDevices.Add(device);
                        }
                    }

                    foreach (var scene in Scenes.Current.Items)
                    {
                        bool sceneAlreadyInGroup = groupData.Devices.Where(x => x.DeviceName == scene.Name).Any();
                        if (!sceneAlreadyInGroup)
                            availableDevices.Add(scene);
                    }

                    // This sorted array is the fixed base list that every search filters from.
                    var devicesNotInRoom = availableDevices.OrderBy(x => x.DisplayName).ToArray();
                    if (!devicesNotInRoom.Any())
                    {
                        var addNewDevice = await AppManagerBase.Current.DisplayAlert("", "All existing devices have already been added to this group. Would you like to add a new device?", "Yes", "No");
                        if (addNewDevice == true)
                        {
                            AddDevicePage.Show(groupData);
                        }

                        return;
                    }

                    var filteredDevices = new ExtendedObservableCollection<IDevice>();
                    filteredDevices.AddRange(devicesNotInRoom);
                    // Search matches on DisplayName, except on WPF, where it switches to Name to
                    // fit the Name template used there.
                    System.Func<IDevice, string> getCompareName = x => x.DisplayName;

                    Color color;
                    SelectableItemsView listView;
                    InputView searchBox;

                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                    {
                        // On iOS, version 13 and later use the theme colour for text; earlier
                        // versions use black.
                        color = Xamarin.Essentials.DeviceInfo.Version.Major >= 13 ? Theme.ForegroundColor : Color.Black;
                        searchBox = new SearchBar();
                        listView = new Xamarin.Forms.Extended.ExtendedListView { RowHeight = 44 };
                        listView.ItemTemplate = CollectionViewTemplates.GenerateDefaultTemplate(nameof(GroupDevice.DisplayName), color);
                    }
                    else if (Xamarin.Forms.Device.RuntimePlatform == "WPF")
                    {
                        color = Color.Black;
                        searchBox = new Entry();

                        listView = ControlFactory.CreateCollectionView(35);
                        listView.ItemTemplate = CollectionViewTemplates.GenerateSmallTemplate(nameof(GroupDevice.Name), color);

                        getCompareName = x => x.Name;
                    }
                    else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                    {
                        color = Theme.ForegroundColor;
                        var lowAlphaMenuTextColor = color.MultiplyAlpha(0.7);
                        searchBox = new SearchBar { CancelButtonColor = lowAlphaMenuTextColor, PlaceholderColor = lowAlphaMenuTextColor };
                        searchBox.Margin = new Thickness(2, 0, 18, 0);

                        listView = ControlFactory.CreateCollectionView(40);
                        listView.ItemTemplate = CollectionViewTemplates.GenerateCheckBoxTemplate(nameof(GroupDevice.DisplayName), color);
                        listView.Margin = new Thickness(18, 0);

                        listView.WidthRequest = 400;
                    }
                    else
                    {
                        color = Theme.ForegroundColor;
                        searchBox = new Entry();
                        listView = ControlFactory.CreateCollectionView(44);
                        listView.ItemTemplate = CollectionViewTemplates.GenerateDefaultTemplate(nameof(GroupDevice.DisplayName), color);
                    }

                    listView.SelectionMode = SelectionMode.Multiple;
                    listView.BackgroundColor = Color.Transparent;
                    listView.ItemsSource = filteredDevices;

                    searchBox.TextColor = color;
                    searchBox.Placeholder = "Search";
                    searchBox.TextChanged += (s, e) =>
                    {
                        // The match is a case-insensitive substring: "lamp" matches "Desk Lamp".
                        // Empty text brings back the full list.
                        var updated = string.IsNullOrEmpty(searchBox.Text) ? devicesNotInRoom : devicesNotInRoom.Where(t => getCompareName(t).IndexOf(searchBox.Text, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
                        // The collection is rebuilt only when the result has changed. The rebuild
                        // runs between BeginUpdate and EndUpdate.
                        if (!AreTheSame(filteredDevices, updated))
                        {
                            filteredDevices.BeginUpdate();
                            filteredDevices.Clear();
                            filteredDevices.AddRange(updated);
                            filteredDevices.EndUpdate(true);
                        }
                    };

                    Grid content = new Grid();
                    // Two auto-height rows: the search box in row 0 and the list in row 1.
                    content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    content.Children.Add(searchBox, 0, 0);
                    content.Children.Add(listView, 0, 1);

                    var result = await AppManagerBase.Current.DisplayFormsAlert("Add Devices", "OK", "Cancel", content);
                    // On OK, each selected item becomes a GroupDevice keyed by the item's Name,
                    // and the file is saved once after the loop. Cancel leaves the group
                    // unchanged.
                    if (result)
                    {
                        foreach (var item in listView.SelectedItems.Cast<IDevice>())
                        {
                            groupData.Devices.Add(new GroupDevice { DeviceName = item.Name, Device = item });
                        }
                        AppManagerBase.Current.SaveRoomsFileForNormal();
                    }
                    listView = null;
                }
            }
            catch { };
        }

        /// <summary>
        /// The comparison follows order, using Equals on each element. The same devices in a
        /// different order count as different, which causes a rebuild.
        /// </summary>
        static bool AreTheSame(IList<IDevice> list1, IList<IDevice> list2)
        {
            // Quick test for equality
            if (list1.Count != list2.Count)
                return false;

            // Test for deep equality
            for (int i = 0; i < list2.Count; i++)
            {
                var device1 = list1[i];
                var device2 = list2[i];

                if (!device1.Equals(device2))
                    return false;
            }

            return true;
        }

		/// <summary>
		/// In the group's device list, the add button opens the device picker and clicking an item
		/// opens its device editor.
		/// </summary>
		public override ListViewParameters GetListViewParameters(string propertyName)
		{
			return new ListViewParameters {
				AddItemClicked = x => AddDeviceToRoom(),
                ItemClicked = (e) => EditDevice(e),
                NamePath = nameof(GroupDevice.DisplayName),
				IconPath = nameof(AlveMex.Data.Device.Icon),
				AddButtonText = "Add a device",
				AddSymbol = FontSymbol.Add
			};
		}

		/// <summary>
		/// Icon and Image are always hidden. CanReorderItems is shown only on WPF. Every other
		/// property keeps the visibility it was given.
		/// </summary>
		public override bool IsVisible(string propertyName, bool visible)
		{
			switch(propertyName) 
			{
				case nameof(AlveMex.Data.Device.Icon) : return false;
				case nameof(AlveMex.Data.Device.Image) : return false;
                case nameof(Group.CanReorderItems): return Xamarin.Forms.Device.RuntimePlatform == "WPF" ? true : false;
                default: return visible;
			}
		}


		/// <summary>
		/// The name fails when any other group in any collection has exactly the same name; the
		/// comparison is case-sensitive. The edited group is left out, so keeping its own name
		/// passes.
		/// </summary>
		public override bool ValidateName(string name)
		{
			var rooms = Data.Groups.Current.Collections.SelectMany(x => x.Groups).Where(x => x != _sourceData).Where(x => x.Name == name).Count();
			if(rooms > 0)
			{
				return false;
			}

			return true;
		}
	}
}
