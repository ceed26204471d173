using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlveMex.Communication
{
/// <summary>
/// The media part of DeviceService: the media servers and renderers a media browser or player
/// element names.
/// </summary>
internal sealed partial class DeviceService
{
    /// <summary>
    /// Maps a device variable to the id its source uses for the element, e.g. an IscpClient named
    /// "Amp" with device id 2 gives "Amp.Zone2". Returns null for null arguments, a non-device
    /// variable or an unlisted source type.
    /// </summary>
    private string GetPrimaryElementContext(string elementId, string deviceVariableName)
    {
        if (elementId == null || deviceVariableName == null)
        {
            return null;
        }
        AttributeStateVariable variable = this.FindResolvedVariable(deviceVariableName) as AttributeStateVariable;
        if (variable != null)
        {
            Device device = variable.Data.Device;
            AlveMex.Data.BaseDeviceSource source = ((IInternalVariable)variable).Handler.Data;
            if (source is AlveMex.Data.YamahaMusicCast)
            {
                string zoneName = "Main";
                // Ids outside 1 to 4 keep the default "Main".
                switch (device.GetIdAsInt())
                {
                    case 1:
                        zoneName = "Main";
                        break;
                    case 2:
                        zoneName = "Zone2";
                        break;
                    case 3:
                        zoneName = "Zone3";
                        break;
                    case 4:
                        zoneName = "Zone4";
                        break;
                }
                return source.Name + "." + zoneName;
            }
            if (source is AlveMex.Data.YamahaReceiver)
            {
                string zoneName = "Main";
                switch (device.GetIdAsInt())
                {
                    case 1:
                        zoneName = "Main";
                        break;
                    case 2:
                        zoneName = "Zone2";
                        break;
                    case 3:
                        zoneName = "Zone3";
                        break;
                    case 4:
                        zoneName = "Zone4";
                        break;
                }
                return source.Name + "." + zoneName;
            }
            if (source is AlveMex.Data.IscpClient)
            {
                return source.Name + ".Zone" + device.GetIdAsInt();
            }
            if (source is AlveMex.Data.HeosClient)
            {
                return source.Name + ":" + device.Id;
            }
            if (source is AlveMex.Data.DMReceiver)
            {
                string zoneNumber = "1";
                // Ids outside 1 to 3 keep the default "1".
                switch (device.GetIdAsInt())
                {
                    case 1:
                        zoneNumber = "1";
                        break;
                    case 2:
                        zoneNumber = "2";
                        break;
                    case 3:
                        zoneNumber = "3";
                        break;
                }
                return source.Name + "." + zoneNumber;
            }
            if (source is AlveMex.Data.ArloClient || source is AlveMex.Data.NetatmoClient)
            {
                return source.Name + "." + device.Id;
            }
            if (source is AlveMex.Data.VeraController)
            {
                return source.Name + ".Camera" + device.Id;
            }
            if (source is AlveMex.Data.DoorBird)
            {
                return source.Name;
            }
            if (source is AlveMex.Data.SmartThingsHub)
            {
                // An id without '|' gets "|main" appended, e.g. "abc" becomes "abc|main"; an id
                // already holding '|' is used as is.
                if (device.Id.IndexOf('|') == -1)
                {
                    return device.Id + "|main";
                }
                return device.Id;
            }
            if (source is AlveMex.Data.NestClient || source is AlveMex.Data.Sonos || source is AlveMex.Data.UpnpRootDevice || source is AlveMex.Data.GoogleCast)
            {
                return device.Id;
            }
            if (source is AlveMex.Data.HomeAssistant)
            {
                return source.Name + "." + device.Id;
            }
        }
        return null;
    }

    public IMediaServer GetMediaServer(string id, bool skipDeviceObjCheck, string elementName)
    {
        // With device objects a device variable's value is replaced by the id of its device's
        // element; a name given as text (no variable) stays the name.
        if (DeviceService.DeviceObjectsSupported && !skipDeviceObjCheck)
        {
            id = this.GetPrimaryElementContext(id, elementName) ?? id;
        }
        foreach (BaseDeviceSource source in this.sources)
        {
            IEnumerable<IMediaServer> sourceList = source.GetMediaServers();
            if (sourceList != null)
            {
                foreach (IMediaServer server in sourceList)
                {
                    if (server.Name == id)
                    {
                        return server;
                    }
                }
            }
        }
        // A UPnP media server is a source of its own (UpnpMediaServer1), found above.
        return null;
    }

    public IMediaRenderer GetMediaRenderer(string id, string elementName)
    {
        if (DeviceService.DeviceObjectsSupported)
        {
            id = this.GetPrimaryElementContext(id, elementName) ?? id;
        }
        foreach (BaseDeviceSource source in this.sources)
        {
            IEnumerable<IMediaRenderer> sourceList = source.GetMediaRenderers();
            if (sourceList != null)
            {
                foreach (IMediaRenderer renderer in sourceList)
                {
                    if (renderer.Name == id)
                    {
                        return renderer;
                    }
                }
            }
        }
        return null;
    }
}
}
