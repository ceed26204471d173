using AlveMex.Data;
using System;
using System.Net;
using System.Net.Http;

namespace AlveMex.Communication
{
/// <summary>
/// The camera part of DeviceService: the connection a media element shows for a source name or
/// a variable (the lookup of the first commit's DeviceHub.cs, with A names: the codec is its
/// ValueMode, MJPEG for Http, FFmpeg for Raw and JPEG for Local; LocalMediaFile.Current is its
/// NullImageSource.Instance).
/// </summary>
internal sealed partial class DeviceService
{
    /// <summary>
    /// At each run start the elements that show a local media file (the connection that has no
    /// source to connect) hear that it is connected and start again.
    /// </summary>
    partial void StartCameraStreams()
    {
        LocalMediaFile.RaiseOnConnected();
    }

    private ICameraConnection GetCameraSource(AttributeStateVariable variable)
    {
        Device device = variable.Data.Device;
        BaseDeviceSource source = ((IInternalVariable)variable).Handler;
        // IPCamera, Onvif and DoorBird are cameras themselves.
        ICameraConnection streamSource = source as ICameraConnection;
        if (streamSource != null)
        {
            return streamSource;
        }
        if (source is VeraController)
        {
            return (source as VeraController).GetCamera(device.Id);
        }
        if (source is NetatmoClient)
        {
            return (source as NetatmoClient).GetCamera(device.Id);
        }
        if (source is Plugin)
        {
            string url = variable.VariableValue;
            if (!string.IsNullOrEmpty(url))
            {
                // Content starting with "http", in any case, is read over HTTP; anything else is
                // treated as raw.
                IPCameraCodec codec = (url?.ToLower().StartsWith("http") ?? false) ? IPCameraCodec.MJPEG : IPCameraCodec.FFmpeg;
                return this.CreateImageSource(url, codec);
            }
        }
        return null;
    }

    /// <summary>
    /// Credentials are taken only when the URI carries user info; a string that is not an absolute
    /// URI gives the local media file (a path in the project) rather than null.
    /// </summary>
    private ICameraConnection CreateImageSource(string url, IPCameraCodec codec)
    {
        Uri uri;
        if (Uri.TryCreate(url, UriKind.Absolute, out uri))
        {
            NetworkCredential credential = null;
            if (!string.IsNullOrEmpty(uri.UserInfo))
            {
                credential = HttpUtility.GetCredentials(uri);
            }
            return CameraConnection.Get(IPCameraAuthentication.Auto, credential, codec, uri.Scheme);
        }
        return LocalMediaFile.Current;
    }

    public ICameraConnection GetUrlConnection(string elementName, string deviceVariableName, IPCameraCodec codec)
    {
        // Follows bindings first, so a virtual binding yields its target's camera.
        BaseDeviceVariable token = this.FindResolvedVariable(deviceVariableName);
        if (token != null)
        {
            if (token is AttributeStateVariable)
            {
                AttributeStateVariable variable = token as AttributeStateVariable;
                if (variable.Data.Attribute == "Stream")
                {
                    return this.GetCameraSource(variable);
                }
                // A device variable that is not a stream resolves through its linked variable;
                // with no link the name is null and the element name is used instead.
                return this.GetUrlConnection(elementName, variable.ValueVariable?.Name, codec);
            }
            if (token is VeraControllerVariable)
            {
                VeraController veraSource = token.VariableSource as VeraController;
                VeraControllerVariable veraVariable = token as VeraControllerVariable;
                return veraSource.GetCamera(veraVariable.DeviceID);
            }
            if (token is NetatmoVariable)
            {
                NetatmoClient homeSource = token.VariableSource as NetatmoClient;
                NetatmoVariable homeVariable = token as NetatmoVariable;
                return homeSource.GetCamera(homeVariable.DeviceID);
            }
            // The variables of an IPCamera, Onvif or DoorBird source give that camera.
            if (token.VariableSource is ICameraConnection)
            {
                return token.VariableSource as ICameraConnection;
            }
            // Any other known variable forces a snapshot for the element-name fallback below; a
            // virtual binding keeps the caller's codec.
            if (!(token is VirtualDeviceVariable))
            {
                codec = IPCameraCodec.JPEG;
            }
        }
        // The element name is tried first as a device id, then as an absolute URL.
        if (!string.IsNullOrEmpty(elementName))
        {
            ICameraConnection cameraSource = this.FindDeviceByName(elementName) as ICameraConnection;
            if (cameraSource != null)
            {
                return cameraSource;
            }
            return this.CreateImageSource(elementName, codec);
        }
        return null;
    }
}
}
