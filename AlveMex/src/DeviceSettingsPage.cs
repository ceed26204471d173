/*
 * Settings page that, before saving, copies the display name from gez() onto the first device in
 * its Devices list. It also hides the Devices property from the page.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

internal sealed class DeviceSettingsPage : SettingsPageBase
{
    public DeviceSettingsPage(ApplicationContext context) : base(context)
    {
    }
    public override Task<bool> Save(CancellationToken cancellationToken)
    {
        // The null-conditional steps let the save go ahead when there is no source, no list or no
        // device.
        var device = gez()?.Devices?.FirstOrDefault();
        if (device != null)
        {
            device.DisplayName = gez().DisplayName;
        }

        return base.Save(cancellationToken);
    }
    public override Boolean IsVisible(String propertyName, Boolean defaultVisibility)
    {
        // Only Devices is forced hidden; every other property keeps the base page's visibility
        // rule.
        if (propertyName == nameof(BaseDeviceSource.Devices))
        {
            return false;
        }

        return base.IsVisible(propertyName, defaultVisibility);
    }
}
