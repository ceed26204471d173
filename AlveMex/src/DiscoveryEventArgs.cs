/*
 * Builds discovery event data from a device's UDP reply. A regex pulls the model, port and MAC out
 * of the reply text, and the address comes from the given IP.
 */
using System;
using System.Text.RegularExpressions;

sealed class DiscoveryEventArgs : EventArgs
{
    private String deviceIP;
    private String mac;
    private String model;
    private int port;

    public DiscoveryEventArgs(
        System.Net.IPAddress endPoint,
        String udpResponse
        )
    {
        // The model is everything before the first slash, the port must be exactly five digits and
        // the MAC takes up to twelve characters. If the text does not match, the port group is
        // empty and Int32.Parse throws FormatException.
        GroupCollection groups
            = Regex.Match(
                udpResponse.Trim(),
                @"!(?<category>\d)ECN(?<model>[^/]*)/(?<port>\d{5})/(?<area>\w{2})/(?<mac>.{0,12})"
                ).Groups;

        this.Port(Int32.Parse(groups["port"].Value));
        this.Model(groups["model"].Value);
        this.Mac(groups["mac"].Value);
        this.IpAddress(endPoint.ToString());
    }

    internal String IpAddress()
    {
        return this.deviceIP;
    }

    internal void IpAddress(String deviceIP)
    {
        this.deviceIP = deviceIP;
    }

    internal String Mac()
    {
        return this.mac;
    }

    internal void Mac(String mac)
    {
        this.mac = mac;
    }

    internal String Model()
    {
        return this.model;
    }

    internal void Model(String model)
    {
        this.model = model;
    }

    internal Int32 Port()
    {
        return this.port;
    }

    internal void Port(Int32 port)
    {
        this.port = port;
    }

    public override String ToString()
    {
        return String.Join(":", this.IpAddress(), this.Port());
    }
}
