using AlveMex.Data;
using System;
using System.Net;
using System.Net.Http;

namespace AlveMex.Communication
{
/// <summary>
/// The camera part of DeviceService: the connection a media element shows for a source name or
/// a variable.
/// </summary>
internal sealed partial class DeviceService
{
    private ICameraConnection GetCameraSource(AttributeStateVariable variable, IPCameraCodec codec)
    {
        Device device = variable.Data.Device;
        BaseDeviceSource source = ((IInternalVariable)variable).Handler;
        // IPCamera, Onvif and DoorBird are cameras themselves.
        ICameraConnection streamSource = source as ICameraConnection;
        if (streamSource != null)
        {
            return streamSource;
        }
        if (source is NetatmoClient)
        {
            return (source as NetatmoClient).GetCamera(device.Id);
        }
        if (source is Plugin)
        {
            string url = variable.ValueVariable?.VariableValue;
            if (!string.IsNullOrEmpty(url))
            {
                return this.CreateImageSource(url, codec);
            }
        }
        return null;
    }

    /// <summary>
    /// Credentials are taken only when the URI carries user info; a string that is not an absolute
    /// URI gives NullImageSource rather than null.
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
        return null;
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
                    return this.GetCameraSource(variable, codec);
                }
                // A device variable that is not a stream resolves through its linked variable;
                // with no link the name is null and the element name is used instead.
                return this.GetUrlConnection(elementName, variable.ValueVariable?.Name, codec);
            }
            if (token.VariableSource is ICameraConnection)
            {
                return token.VariableSource as ICameraConnection;
            }
            // Any other known variable is not a camera; the element name below is used.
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
