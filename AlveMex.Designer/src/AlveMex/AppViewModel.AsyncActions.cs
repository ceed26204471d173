using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using AlveMex.App;
using AlveMex.Data;

namespace AlveMex
{
	public partial class AppViewModel : DependencyObject
	{
		/// <summary>
		/// Opens an existing file from the recent-file list. A path that no longer exists is
		/// reported and then removed from the list.
		/// </summary>
		private async void SaveProjectAsAction(string filePath)
		{
			if (!File.Exists(filePath))
			{
				MessageBox.Show(string.Format(StringTable.qt(1892158426), filePath), StringTable.qt(1892158217), MessageBoxButton.OK, MessageBoxImage.Hand);
				global::App.Converters.RecentFileList.RemoveEntry(filePath);
			}
			else if (Close(true))
			{
				ShowWait = true;
				// Re-adding the entry keeps the recent-file list up to date once the file is being
				// opened.
				global::App.Converters.RecentFileList.AddEntry(filePath);
				EmptyActions.NoOp(filePath);
				string name = Path.GetFileName(filePath);
				ApplyFileInfo(filePath);
				// The stream factory is passed as a delegate, so the file is opened only when
				// SaveFileAsync calls it.
				await SaveFileAsync(name, () => File.OpenRead(filePath), true);
			}
		}

		private async void RefreshMethod(BaseDeviceSource selectedDevice)
		{
			try
			{
				// Plugin sources take the manual path below instead of loading devices from the
				// source.
				if (Controls.App.GetSupportsGetDevices((ISourceInfo)selectedDevice) && selectedDevice.GetType() != typeof(AlveMex.Data.Plugin))
				{
					// The source's device list is loaded behind the busy indicator, and the user
					// then picks one from it. A null pick means the user cancelled, so nothing is
					// added.
					IEnumerable<Device> devices = await TaskExtensions.WithBusyIndicatorResult(DesignerExtensions.GetDevices((ISourceInfo)selectedDevice));
					Device newItem = await DesignerExtensions.GetNewDevice(selectedDevice, devices);
					if (newItem != null)
					{
						AddDevObject(selectedDevice, newItem);
					}
					// Returns even when nothing was picked, so the manual path below only runs for
					// sources that fail the check or for Plugin sources.
					return;
				}
			}
			catch
			{
				// Any failure while loading or picking ends the command silently, without falling
				// back to manual entry.
				return;
			}
			// On the manual path the user edits a blank Device. It is only added if ShowEditorDialog returns
			// true.
			Device newDevice = new Device();
			if (ShowEditorDialog<Device>(newDevice, Controls.App.CreateEditor(selectedDevice, newDevice), DeviceNames, true))
			{
				// Device names are gathered from every source, not only the selected one, so the
				// generated name is unique across the whole project.
				List<string> names = Devices.Current.Sources.SelectMany((BaseDeviceSource p) => p.Devices).Select((Device p) => p.Name).ToList();
				// GenerateName keeps trying candidates built from the display name until the
				// predicate accepts one, meaning one not already in the list.
				newDevice.Name = DesignerExtensions.GenerateName(newDevice.DisplayName, (string c) => !names.Contains(c));
				((Collection<Device>)selectedDevice.Devices).Add(newDevice);
				RefreshVariableList();
			}
		}

		private async void RefreshDeviceSources(BaseDeviceSource source)
		{
			// The shared source list must point at this view model's sources before synchronizing,
			// because SyncDeviceObjects works on Devices.Current.
			Devices.Current.Sources = DeviceSources;
			await TaskExtensions.WithBusyIndicatorResult(Controls.App.SyncDeviceObjects(source));
			RefreshAfterSynchronizeDevices();
		}

		/// <summary>
		/// Removes every device of a source. The OK/Cancel confirmation is shown only when
		/// GetSupportsGetDevices(source) is true. Otherwise removal goes ahead without asking.
		/// </summary>
		private async void RemoveAllDevices(ISourceInfo source)
		{
			try
			{
				if (Controls.App.GetSupportsGetDevices(source) && MessageBox.Show(Application.Current.MainWindow, StringTable.qt(1892158291), StringTable.qt(1892158217), MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
				{
					return;
				}
				await TaskExtensions.WithBusyIndicator(Controls.App.SyncDeviceObjects((BaseDeviceSource)source));
				// The variable list is rebuilt only after removal succeeds. A failure is shown in
				// a message box instead.
				RefreshVariableList();
			}
			catch (Exception ex)
			{
				MessageBox.Show(Application.Current.MainWindow, ex.Message, StringTable.qt(1892158217), MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Prepares the designer after the window loads. A failure in RefreshHostAddressListIfNeeded is ignored so the rest of
		/// the setup still runs.
		/// </summary>
		public async void OnLoadedAsync()
		{
			try
			{
				await Controls.App.RefreshHostAddressListIfNeeded();
			}
			catch
			{
			}
			Keyboard.ClearFocus();
			// Navigation selection and pane state are restored only when a value is available, so
			// a null result keeps the current defaults.
			if (Controls.App.GetSelectedNavigationItem() is object value)
			{
				SelectedNavigationItem = value;
			}
			if (Controls.App.GetIsNavigationPaneOpen() is bool value2)
			{
				IsNavigationPaneOpen = value2;
			}
			// Design mode is turned on before XAML design is evaluated. XAML design needs either a
			// loaded content page or a XAML control.
			DesignMode = true;
			IsXamlDesignEnabled = IsContentPageLoaded || IsXamlControl;
			// The collection runs last, after loading has created its temporary objects.
			CollectGarbage();
		}
	}
}
