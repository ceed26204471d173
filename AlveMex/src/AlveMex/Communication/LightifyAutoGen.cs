/*
 * Turns a Lightify client's lights and groups into Device objects. Lights that report power become
 * switches, with level, color and temperature features taken from their own flags. Groups with at
 * least one member become groups whose features combine those of their members, and each one is
 * also marked as a scene. All the work runs synchronously, and the caller gets an already
 * completed task.
 */
namespace AlveMex.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using AlveMex.AutoGen;
    using AlveMex.AutoGen.Objects;
    using AlveMex.Data;

    internal static class LightifyAutoGen
    {
        internal static Task<IEnumerable<Device>> Create(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source)
        {
            List<Device> devices = new List<Device>();

            // Source must be a LightifyClient; for any other type the as-cast yields null and
            // reading client.Lights throws.
            LightifyClient client = source as LightifyClient;

            foreach (LightifyLight light in client.Lights.Values)
            {
                // Lights without power are left out completely, even if they report brightness,
                // color or temperature.
                if (light.HasPower)
                {
                    DeviceBuilder builder = new DeviceBuilder(light.Id);
                    builder.Name = light.Name;
                    builder.SwitchType = SwitchType.Light;

                    builder.IsSwitch = true;
                    if (light.HasBrightness)
                    {
                        builder.IsSwitchLevel = true;
                    }

                    if (light.HasColor)
                    {
                        builder.IsColorControl = true;
                    }

                    if (light.HasTemperature)
                    {
                        builder.IsColorTemperature = true;
                    }

                    devices.Add(builder.Build());
                }
            }

            foreach (var group in client.Groups)
            {
                // Groups whose member list is null or empty are skipped.
                if (group.Devices != null && group.Devices.Length > 0)
                {
                    GroupBuilder builder = new GroupBuilder(group.Id);
                    builder.Name = group.Name;
                    builder.SwitchType = SwitchType.Light;
                    builder.IsSwitch = true;
                    // A feature is set if any member has it, so a white-only bulb grouped with a
                    // color bulb still makes IsColorControl true. Member ids not found in
                    // client.Lights add nothing, and unpowered lights still count.
                    if (client.Lights.Where(x => group.Devices.Contains(x.Key) && x.Value.HasBrightness).Any())
                    {
                        builder.IsSwitchLevel = true;
                    }

                    if (client.Lights.Where(x => group.Devices.Contains(x.Key) && x.Value.HasColor).Any())
                    {
                        builder.IsColorControl = true;
                    }

                    if (client.Lights.Where(x => group.Devices.Contains(x.Key) && x.Value.HasTemperature).Any())
                    {
                        builder.IsColorTemperature = true;
                    }

                    // Member ids are copied in order; duplicates and ids of unknown lights are
                    // kept.
                    builder.MembersNew = new List<string>();
                    foreach (string id in group.Devices)
                    {
                        builder.MembersNew.Add(id);
                    }
                    builder.IsScene = true;

                    devices.Add(builder.Build());
                }                
            }

            return Task.FromResult<IEnumerable<Device>>(devices);
        }
    }
}
