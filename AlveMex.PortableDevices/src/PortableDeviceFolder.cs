using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Windows.Storage;

namespace AlveMex.PortableDevices
{
    /// <summary>
    /// Represents a portable device folder.
    /// </summary>
    public class PortableDeviceFolder
    {
        /// <summary>
        /// Gets or sets the Name property.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Parent property.
        /// </summary>
        public PortableDeviceFolder Parent { get; set; }

        /// <summary>
        /// Gets or sets the child folders.
        /// </summary>
        public ObservableCollection<PortableDeviceFolder> Folders { get; set; }

        /// <summary>
        /// Gets or sets a flag indictaing whether the folder has alreay been loaded.
        /// </summary>
        private bool IsLoaded { get; set; }

        private StorageFolder Folder
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="folder">The IStorageFolder object representing the device folder.</param>
        public PortableDeviceFolder(StorageFolder folder)
        {
            // Name is taken once here and is not refreshed if the folder is renamed on the device.
            Name = folder.Name;
            Folder = folder;
            Folders = new ObservableCollection<PortableDeviceFolder>();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parent">The PortableDeviceFolder object's parent folder.</param>
        /// <param name="folder">The IStorageFolder object representing the device folder.</param>
        public PortableDeviceFolder(PortableDeviceFolder parent, StorageFolder folder) : this(folder)
        {
            Parent = parent;
        }

        /// <summary>
        /// Loads our sub-folders.
        /// </summary>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public async Task LoadFolders()
        {
            // Loading runs once per folder, so expanding a branch again does not add duplicate
            // children. The flag is set only after every child is added, so two overlapping calls
            // could both load.
            if (!IsLoaded)
            {
                // Only folders are listed, since the picker offers no files.
                IReadOnlyList<StorageFolder> folders = await Folder.GetFoldersAsync();
                foreach (StorageFolder folder in folders)
                {
                    // Each child keeps a reference to this folder so a selection can be walked
                    // back up to its device.
                    Folders.Add(new PortableDeviceFolder(this, folder));
                }

                IsLoaded = true;
            }
        }
    }
}
