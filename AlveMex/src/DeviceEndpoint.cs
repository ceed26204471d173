/*
 * Holds a device URL path without its leading slashes, plus a flag saying whether the endpoint is
 * enabled.
 */
using System;

internal sealed class DeviceEndpoint
{
    // Fields
    private string path;
    private bool enabled;

    // Constructors
    public DeviceEndpoint(Uri uri, bool enabled)
    {
        // Keeps both path and query, for example "/api/state?x=1" becomes "api/state?x=1". A bare
        // "/" becomes an empty string.
        this.SetPath(uri.PathAndQuery?.TrimStart(new char[] { '/' }));
        this.SetEnabled(enabled);
    }

    // Methods
    public string Path()
    {
        return path;
    }

    public void SetPath(string path)
    {
        this.path = path;
    }

    public bool IsEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool enabled)
    {
        this.enabled = enabled;
    }
}
