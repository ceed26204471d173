/*
 * Provides the generic editor for a device source. It labels and hides the source's properties and
 * checks that the source name is unique among all sources. It also configures the Devices list: a
 * click opens a device editor, and the add button runs the source's own device editor. A new
 * device joins the source only after its editor returns Save, and it then gets a Name, generated
 * from its display name, that no device in any source uses yet. Errors while adding are shown as
 * an alert unless the cancellation token has fired, while errors while editing an existing device
 * are silently dropped.
 */
using AlveMex.AutoGen;
using AlveMex.Communication;
using AlveMex.Data;
using System;
using System.Linq;
using System.Threading;

namespace AlveMex.Communication
{
    class BaseSourceEditor : DefaultEditor
    {
        public BaseDeviceSource Source { get; }

        public AlveMex.Data.BaseDeviceSource SourceData => Source.Data;

        public override string Title => SourceData.Description;

        public BaseSourceEditor(BaseDeviceSource source) : base(source.Data)
        {
            Source = source;
        }

        public override string GetLabel(string propertyName, string defaultLabel)
        {
            switch (propertyName)
            {
                case nameof(AlveMex.Data.BaseDeviceSource.Devices):
                    // Voice service sources call their device list shortcuts; every other source
                    // keeps the generic title.
                    if (SourceData is AlveMex.Data.AlexaVoiceService)
                        return "Voice Shortcuts";
                    return "Devices";
                case "OAuthClientID":
                    return "OAuth Client ID";
                case "OAuthClientSecret":
                    return "OAuth Client Secret";
                case "Timeout":
                    return "Timeout (milliseconds)";
                case "RefreshRate":
                    return "RefreshRate (milliseconds)";
                case "HostName":
                    return "IP Address";
            }

            return defaultLabel;
        }

        public override bool ValidateName(string name)
        {
            // Compares only against other sources, excluding this one's own data, so keeping the
            // current name still passes.
            if (Devices.Current.Sources.Where(x => x != SourceData).Where(a => a.Name == name).Count() > 0)
                return false;

            return true;
        }

        protected async void EditDevice(object e)
        {
            try
            {
                // Existing devices open in a plain DeviceEditorForSource rather than
                // Source.CreateDeviceEditor.
                if (e is Device device)
                    await DeviceService.Current.AppManager.ShowEditor(new DeviceEditorForSource(SourceData, device),
                        new EditorOptions { IsDeleteButtonVisible = true, IsNameEntryVisible = false });
            }
            catch { }
        }

        private async void OnAddButtonClicked(CancellationToken cancellationToken)
        {
            try
            {
                var newDevice = new Device();

                var editor = Source.CreateDeviceEditor(newDevice);

                if (await DeviceService.Current.AppManager.ShowEditor(editor,
                    new EditorOptions { IsDeleteButtonVisible = false, IsNameEntryVisible = false }) == EditorResult.Save)
                {
                    // Names are collected across all sources, so the generated Name is unique
                    // app-wide, not only within this source.
                    var currentDeviceNames = Devices.Current.Sources.SelectMany(x => x.Devices).Select(y => y.Name).ToList();
                    newDevice.Name = NameGenerator.Generate(newDevice.DisplayName, (x) => { return !currentDeviceNames.Contains(x); });
                    Source.Data.Devices.Add(newDevice);
                }
            }
            catch (Exception ex)
            {
                if (!cancellationToken.IsCancellationRequested)
                    await DeviceService.Current.DisplayAlert(null, ex.Message, null, "OK");
            }
        }

        public override ListViewParameters GetListViewParameters(string propertyName)
        {
            if (propertyName == "Devices")
            {
                return new ListViewParameters
                {
                    ItemClicked = new Action<object>((x) => EditDevice(x)),
                    AddSymbol = FontSymbol.Add,
                    AddItemClicked = new Action<CancellationToken>((CancellationToken cancellationToken) => OnAddButtonClicked(cancellationToken)),
                    IconPath = nameof(Device.Icon),
                    NamePath = nameof(Device.DisplayName),
                    AddButtonText = "Add device",
                };
            }

            return null;
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            switch (propertyName)
            {
                case "Settings":
                case "CodeSets":
                    // Settings and CodeSets show only on Android, while the Devices list shows
                    // only off Android and when the source allows adding devices.
                    return DeviceService.Current.Platform == MobileOS.Android;
                case "Devices":
                    return DeviceService.Current.Platform != MobileOS.Android && Source.CanAddDeviceObjects;
                case "FileName":
                case "RefreshRate":
                case "Variables":
                    return false;
            }
            return base.IsVisible(propertyName, visible);
        }
    }
}
