/*
 * Drives the editor for one device within a group. It builds an icon picker list, resolves the
 * device's source by name, and tells the generic editor which properties to show and how to label
 * them. Save writes the devices file. Delete removes the device from its group and writes the
 * rooms file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveMex.Data;

internal sealed class DeviceEditor3 : DefaultEditor
{
	readonly Group group;
	readonly GroupDevice device;
	readonly BaseDeviceSource baseDevice;
	CollectionForEditor iconCollectionForEditor = new CollectionForEditor();

	public DeviceEditor3(Group group, GroupDevice device, IDevice editObject) : base(editObject)
	{
		this.group = group;
		this.device = device;

		// Icon choices are the names of every FontSymbol value. A current icon that is not one of
		// them is put first, so the picker can still show it.
		var icons = Enum.GetValues(typeof(FontSymbol)).Cast<FontSymbol>().Select(fi => fi.ToString()).ToList();
		if (!string.IsNullOrEmpty(editObject.Icon) && !icons.Contains(editObject.Icon))
		{
			icons.Insert(0, editObject.Icon);
		}

		foreach (var icon in icons)
		{
			// The icon name is passed for all three item arguments.
			iconCollectionForEditor.Add(new CollectionForEditorItem(icon, icon, icon));
		}

		// The lookup's success flag is ignored; the AlexaVoiceService type checks below are false
		// whenever baseDevice is null.
		Devices.TryFindDevice(editObject.Name, out _, out var device2);
		this.baseDevice = device2;
	}

	public override string Title => "Device";

	public Group GetGroup()
	{
		return group;
	}
	public GroupDevice GetGroupDevice()
	{
		return device;
	}
	public BaseDeviceSource GetDeviceSource()
	{
		return baseDevice;
	}
	public Device GetDevice()
	{
		// The cast throws InvalidCastException if the edited object is an IDevice other than
		// Device.
		return (Device)EditObject;
	}

	public override bool AlertIfChangesOnBack => true;

	public override Task<bool> Save(System.Threading.CancellationToken cancellation)
	{
		DeviceHub.GetInstance().GetAppManager().SaveDevicesFileForNormal();
		// Completes synchronously and always reports success; the cancellation token is not used.
		return Task.FromResult(true);
	}
	public override Task Delete(System.Threading.CancellationToken cancellation)
	{
		GetGroup().Devices.Remove(GetGroupDevice());
		DeviceHub.GetInstance().GetAppManager().SaveRoomsFileForNormal();
		return Task.FromResult(0);
	}

	/// <summary>
	/// Only Id, DisplayName and Icon are ever shown, and Id only when the source is an
	/// AlexaVoiceService; isForTable makes no difference.
	/// </summary>
	public override bool IsVisible(string property, bool isForTable)
	{
		switch (property)
		{
			case "Id":
				return GetDeviceSource() is AlexaVoiceService;
			case "DisplayName":
				return true;
			case "Icon":
				return true;
			default:
				return false;
		}
	}
	public override CollectionForEditor GetItemsSource(string property)
	{
		// Only Icon has a picker list; every other property gets null.
		if (property == "Icon")
		{
			return iconCollectionForEditor;
		}
		return null;
	}
	public override string GetLabel(string property, string value)
	{
		switch (property)
		{
			case "Id":
				return GetDeviceSource() is AlexaVoiceService ? "Voice Command" : "Id";
			default:
				return base.GetLabel(property, value);
		}
	}
}
