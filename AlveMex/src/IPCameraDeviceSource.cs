/*
 * Camera source editor that, on save, splits a full video URL into protocol, host, port, path and
 * credentials before delegating to the base save. The split happens only when VideoURI begins with
 * http or rtsp and parses as an absolute URI; otherwise the camera fields stay as entered. The
 * source's first device then takes the source's display name. SaveChangesIfNeeded does nothing,
 * and IsVisible hides Authentication, RefreshRate and Devices.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

internal sealed class IPCameraDeviceSource : DeviceEditor
{
    public IPCameraDeviceSource(ApplicationContext alveMex) : base(alveMex) { }
    public override Task<bool> Save(CancellationToken cancellationToken)
    {
        IPCamera camera = Source() as IPCamera;
        string url = camera?.VideoURI;

        // The prefix test ignores case; a prefixed string that is not an absolute URI is saved
        // as entered.
        Uri uri;
        if (url != null && (url.ToLower().StartsWith("http") || url.ToLower().StartsWith("rtsp"))
            && Uri.TryCreate(url, UriKind.Absolute, out uri))
        {

            camera.Protocol = uri.Scheme.ToUpper();
            camera.HostName = uri.Host;
            camera.VideoURI = uri.PathAndQuery?.TrimStart('/');
            if (uri.IsDefaultPort)
            {
                // A scheme outside HTTP, HTTPS and RTSP that still passes the prefix test keeps
                // 80.
                int port = 80;
                switch (camera.Protocol)
                {
                    case "HTTP":
                        port = 80;
                        break;
                    case "HTTPS":
                        port = 443;
                        break;
                    case "RTSP":
                        port = 554;
                        break;
                }
                camera.Port = port;
            }
            else
            {
                camera.Port = uri.Port;
            }
            // Username and Password change only when the URL carries user info; otherwise earlier
            // values stay.
            if (!string.IsNullOrEmpty(uri.UserInfo))
            {
                System.Net.NetworkCredential networkCredential = UrlUtilities.GetCredentials(uri);
                camera.Username = networkCredential.UserName;
                camera.Password = networkCredential.Password;
            }
        }
        AlveMex.Data.Device device = Source()?.Devices?.FirstOrDefault();
        if (device!=null)
            device.DisplayName = Source().DisplayName;
        return base.Save(cancellationToken);
    }
    public override Task PrepareSave(CancellationToken cancellationToken)
    {
        return base.PrepareSave(cancellationToken);
    }

    protected override System.Threading.Tasks.Task SaveChangesIfNeeded(CancellationToken cancellationToken)
    {
        return System.Threading.Tasks.Task.FromResult(0);
    }

    public override bool IsVisible(string propertyName, bool editMode)
    {
        switch (propertyName)
        {
            case "Authentication":
            case "RefreshRate":
                return false;
            case "Devices":
                return false;
        }
        return base.IsVisible(propertyName, editMode);
    }
}
