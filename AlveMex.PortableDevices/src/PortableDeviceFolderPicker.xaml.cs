/*
 * Lets the user pick a folder on an attached portable device from a tree. When the window loads,
 * the tree is filled from PortableDeviceManager.GetDevices, and each expansion loads sub-folders
 * one level ahead. OK walks from the selected folder up through Parent links to its device, builds
 * a relative path, and stores DeviceID, DeviceName and Path before closing with a true result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace AlveMex.PortableDevices
{
    /// <summary>
    /// Interaction logic for PortableDeviceFolderPicker.xaml
    /// </summary>
    public partial class PortableDeviceFolderPicker : Window
    {
        public string DeviceID { get; set; }
        public string DeviceName { get; set; }
        public string Path { get; set; }

        public PortableDeviceFolderPicker()
        {
            InitializeComponent();
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // GetDevices has already loaded each device's top-level folders, so the first level of
            // the tree appears at once.
            this.deviceTree.ItemsSource = await PortableDeviceManager.GetDevices();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.deviceTree.ItemsSource = null;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            PortableDeviceFolder selectedItem = (PortableDeviceFolder)this.deviceTree.SelectedItem;
            PortableDevice device = null;
            // Folder names are inserted at the front, so the folder nearest the device comes first
            // and each name ends with a separator. The device's own name is left out; for Phone >
            // Internal > Music the path is "Internal\Music\" on Windows.
            do
            {
                if (selectedItem is PortableDevice)
                {
                    device = (PortableDevice)selectedItem;
                }
                else
                {
                    sb.Insert(0, selectedItem.Name + System.IO.Path.DirectorySeparatorChar);
                }

                selectedItem = selectedItem.Parent;
            }
            while (selectedItem != null);

            this.DeviceID = device.DeviceID;
            this.DeviceName = device.Name;
            this.Path = sb.ToString();
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return this value.
            this.DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Expanded bubbles up from nested items, and OriginalSource is the item that actually
        /// expanded. Loading the children of its children lets the next level show whether they can
        /// expand. LoadFolders skips folders that are already loaded.
        /// </summary>
        private async void deviceTree_Expanded(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TreeViewItem)
            {
                IList<PortableDeviceFolder> folders = (IList<PortableDeviceFolder>)((TreeViewItem)e.OriginalSource).ItemsSource;
                foreach (PortableDeviceFolder folder in folders)
                {
                    await folder.LoadFolders();
                }
            }
        }

        private void deviceTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            bool isEnabled = false;
            // PortableDevice derives from PortableDeviceFolder, so this check must come first.
            // Only folders below a device enable OK.
            if (this.deviceTree.SelectedItem is PortableDevice)
            {
                this.currentItemTextBox.Text = string.Empty;
            }
            else if (this.deviceTree.SelectedItem is PortableDeviceFolder)
            {
                isEnabled = true;
                this.currentItemTextBox.Text = ((PortableDeviceFolder)this.deviceTree.SelectedItem).Name;
            }
            else
            {
                this.currentItemTextBox.Text = string.Empty;
            }

            this.okButton.IsEnabled = isEnabled;
        }
    }
}
