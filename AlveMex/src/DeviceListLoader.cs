/*
 * Turns a catalog into a flat list of switch devices. Each entry with on/off becomes one device
 * whose flags follow its own brightness, color and color-temperature support. Each scene with at
 * least one alias becomes one group whose flags are set when any aliased entry has that support,
 * and whose member names are the aliases. The work is synchronous and comes back as an
 * already-completed task.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal static class DeviceListLoader
{
    internal static Task<IEnumerable<Device>> LoadDevicesAsync(BaseDeviceSource source, ApplicationContext room)
    {
        List<Device> devices = new List<Device>();
        var hueRoom = room as DeviceCatalog;
        // Entries without HasOnOff are skipped entirely, whatever else they support.
        foreach (var hueDevice in hueRoom.ghl().Values)
        {
            if (!hueDevice.HasOnOff)
            {
                continue;
            }

            var hd = new DeviceBuilder(hueDevice.Id);
            hd.f(hueDevice.Name);
            hd.a(DeviceKind2.Switch);
            hd.la(true);
            if (hueDevice.HasBrightness)
            {
                hd.qa(true);
            }

            if (hueDevice.HasColor)
            {
                hd.v(true);
            }

            if (hueDevice.HasColorTemperature)
            {
                hd.w(true);
            }

            devices.Add(hd.ToDevice());
        }

        foreach (var scene in hueRoom.ghk())
        {
            // Scenes with a null or empty alias array produce no group.
            if (scene.Aliases == null)
            {
                continue;
            }

            if (scene.Aliases.Length == 0)
            {
                continue;
            }

            var sd = new DeviceGroupBuilder(scene.Key);
            sd.f(scene.Label);
            sd.a(DeviceKind2.Switch);
            sd.la(true);
            // Example: aliases ["1","2"] where only entry "2" has brightness still set qa(true);
            // aliases with no catalog entry add no flags.
            if (hueRoom.ghl().Where(x => scene.Aliases.Contains(x.Key) && x.Value.HasBrightness).Any())
            {
                sd.qa(true);
            }

            if (hueRoom.ghl().Where(x => scene.Aliases.Contains(x.Key) && x.Value.HasColor).Any())
            {
                sd.v(true);
            }

            if (hueRoom.ghl().Where(x => scene.Aliases.Contains(x.Key) && x.Value.HasColorTemperature).Any())
            {
                sd.w(true);
            }

            sd.SetMemberNames(new List<string>());
            // Every alias becomes a member name, even one missing from the catalog.
            foreach (var sdd in scene.Aliases)
            {
                sd.GetMemberNames().Add(sdd);
            }
            sd.fa(true);

            devices.Add(sd.ToDevice());
        }

        return Task.FromResult<IEnumerable<Device>>(devices);
    }
}
