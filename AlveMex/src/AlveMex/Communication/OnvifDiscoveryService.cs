/*
 * Lets a user add an ONVIF camera. The discovery service probes the network, gives each found
 * device the first address it advertises as its Url, and shows an editor listing those devices
 * plus a Manual entry. On save, the editor checks the choice by logging in and listing profiles.
 * The service then copies the URN and name of the matching discovered device, or builds a display
 * name from the host, and returns the one new source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveMex.Data;
using Onvif;
using Onvif.Models;

namespace AlveMex.Communication
{
    internal class OnvifNewSourceEditor : DefaultEditor
    {
        private const string Manual = "Manual";
        internal Data.Onvif OnvifData => (Data.Onvif) EditObject;
        public override string Title => "ONVIF";

        private readonly CollectionForEditor _connectorCollection = new CollectionForEditor();

        public OnvifNewSourceEditor(Data.Onvif camera, DiscoveryDevice[] onvifDevices) : base(camera)
        {
            // The default selection is the last discovered device whose URN no existing ONVIF
            // source uses, or Manual if every device is already known. All devices stay in the
            // list either way.
            var existing = Devices.Current.Sources.OfType<Data.Onvif>().Select(x => x.Urn).ToArray();

            camera.Device = Manual;
            foreach (var onvifDevice in onvifDevices)
            {
                if (!existing.Contains(onvifDevice.Urn))
                {
                    camera.Device = onvifDevice.Url;
                }

                _connectorCollection.Add(new CollectionForEditorItem(onvifDevice.Url, $"{onvifDevice.Name} ({onvifDevice.Address})"));
            }

            _connectorCollection.Add(new CollectionForEditorItem(Manual, Manual));
        }

        public override CollectionForEditor GetItemsSource(string propertyName)
        {
            if (propertyName == "Device")
            {
                return _connectorCollection;
            }

            return null;
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            switch (propertyName)
            {
                case "InternalUrl":
                case "ExternalUrl":
                case "ExternalRtspPort":
                    // Address fields show only for manual entry; Urn and DisplayName are always
                    // hidden because the discovery service fills them in.
                    return OnvifData.Device == Manual;

                case "Device":
                    return true;

                case "Urn":
                case "DisplayName":
                    return false;
            }

            return visible;
        }

        public override async Task<bool> Save(System.Threading.CancellationToken cancellationToken)
        {
            // Runs the validation on a worker thread.
            return await Task.Run(async () => await SaveTask(cancellationToken));
        }

        public async Task<bool> SaveTask(System.Threading.CancellationToken cancellationToken)
        {
            // No credentials are sent when both username and password are empty.
            var credentials = string.IsNullOrEmpty(OnvifData.Username) && string.IsNullOrEmpty(OnvifData.Password)
                ? null
                : new System.Net.NetworkCredential {UserName = OnvifData.Username, Password = OnvifData.Password};

            if (OnvifData.Device == Manual)
            {
                // The internal URL wins over the external one, and only the one chosen is checked.
                var validateUrl = !string.IsNullOrEmpty(OnvifData.InternalUrl) ? OnvifData.InternalUrl : OnvifData.ExternalUrl;
                if (string.IsNullOrEmpty(validateUrl))
                {
                    throw new Exception("You must provide either an Internal or External URL.");
                }

                try
                {
                    await ValidateOnvif(validateUrl, credentials, cancellationToken);
                }
                catch
                {
                    // A cancelled save is rethrown as cancellation instead of trying the alternate
                    // path.
                    cancellationToken.ThrowIfCancellationRequested();

                    // try another?
                    var alternatePath = new UriBuilder(validateUrl) { Path = "/onvif/device_service" };
                    var alternateUrl = alternatePath.Uri.AbsoluteUri;
                    if (alternateUrl != validateUrl)
                    {
                        await ValidateOnvif(alternateUrl, credentials, cancellationToken);
                        OnvifData.InternalUrl = alternateUrl;
                        OnvifData.ExternalUrl = string.Empty;
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            else
            {
                // A discovered device is checked at its advertised URL, which then becomes the
                // internal address.
                await ValidateOnvif(OnvifData.Device, credentials, cancellationToken);
                OnvifData.InternalUrl = OnvifData.Device;
            }

            return true;
        }

        private async Task ValidateOnvif(string url, System.Net.NetworkCredential credentials, System.Threading.CancellationToken cancellationToken)
        {
            var uri = new Uri(url);
            var onvifClient = new AlveMex.Onvif.OnvifClient();
            // A successful login alone does not pass; listing profiles must also work.
            await onvifClient.Login(Net.Http.HttpClientManager.Get(false, true, uri.Scheme == "https", null, true), uri, credentials, cancellationToken);
            await onvifClient.GetProfilesAsync(cancellationToken);
        }
    }

    internal class OnvifDiscoveryService : IDiscoveryService
    {
        public async Task<IEnumerable<Data.BaseDeviceSource>> GetAvailableSources(System.Threading.CancellationToken cancellationToken)
        {
            var devices = new List<Data.BaseDeviceSource>();

            var onvifDevices = await OnvifDiscovery.Discover(5, cancellationToken);
            foreach (var onvifDevice in onvifDevices)
            {
                onvifDevice.Url = onvifDevice.XAdresses.FirstOrDefault();
            }

            // Internal address the editor starts with when the user picks Manual.
            var onvifData = new Data.Onvif {InternalUrl = "http://192.168.1.100/onvif/device_service"};
            var onvifSourceEditor = new OnvifNewSourceEditor(onvifData, onvifDevices.ToArray());
            if (await DeviceService.Current.AppManager.ShowEditorOnMain(onvifSourceEditor, new EditorOptions { IsNameEntryVisible = false }) == EditorResult.Save)
            {
                // Compares the saved internal URL with the discovered addresses, so a typed
                // address that equals a found device still gets that device's URN and name.
                var onvifDevice = onvifDevices.Where(x => x.Url == onvifData.InternalUrl).FirstOrDefault();
                if (onvifDevice != null)
                {
                    onvifData.Urn = onvifDevice.Urn;
                    onvifData.DisplayName = onvifDevice.Name;
                }
                else
                {
                    var uri = new System.Uri(!string.IsNullOrEmpty(onvifData.InternalUrl) ? onvifData.InternalUrl : onvifData.ExternalUrl);
                    onvifData.DisplayName = $"ONVIF ({uri.Host})";
                }

                devices.Add(onvifData);
            }

            return devices;
        }
    }
}
