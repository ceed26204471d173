/*
 * Edits one device through an editor lifecycle. The constructor snapshots the device's member
 * list, and the presenter is held only while the editor is shown. Save pushes pending changes,
 * compares the snapshot with the current members, removes dropped members from groups in the hub,
 * replaces the device, and writes the device and room files. Delete awaits the same preparation,
 * then removes the device and writes both files.
 */
using AlveMex.Data;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal class DeviceEditor : EditorBase
{
    private string name;
    private readonly Device[] originalDevices;
    private IEditorPresenter presenter;

    public DeviceEditor(ApplicationContext context) : base(context)
    {
        SetName(context.EecAoNa());
        // ToArray copies the member list, so later edits to gez().Devices leave this snapshot
        // unchanged; it stays null when Devices is null.
        originalDevices = gez().Devices?.ToArray();
    }

    public string GetName()
    {
        return name;
    }

    private void SetName(string value)
    {
        name = value;
    }

    public Device[] GetOriginalDevices()
    {
        return originalDevices;
    }

    public override bool AlertIfChangesOnBack => true;

    public override async Task Delete(CancellationToken token)
    {
        await base.a().fgr();
        // Cancellation is honored only here; once hub changes begin, the delete runs to the end.
        token.ThrowIfCancellationRequested();
        // Every current member of the device is passed for group cleanup, not just removed ones.
        DeviceHub.GetInstance().RemoveMissingGroupDevices(gez().Devices);
        DeviceHub.GetInstance().RemoveDevice(base.a());
        DeviceHub.GetInstance().GetAppManager().SaveDevicesFileForNormal();
        DeviceHub.GetInstance().GetAppManager().SaveRoomsFileForNormal();
    }

    public override async Task PrepareSave(CancellationToken token)
    {
        await base.a().fgr();
    }

    public override async Task<bool> Save(CancellationToken token)
    {
        await ApplyDeviceChanges(token);
        return true;
    }

    protected virtual async Task SaveChangesIfNeeded(CancellationToken token)
    {
        // Android always pushes, without looking at which properties changed.
        if (DeviceHub.GetInstance().GetPlatform() == MobileOS.Android)
        {
            await base.a().AecAoNa(token);
            return;
        }

        var changes = GetPresenter().GetPropertiesChanged();
        // The push is skipped when d.a is false for the changed names other than DisplayName and
        // Devices, and EecAoNb returns true.
        if (!global::d.a(changes.Except(new string[] { "DisplayName", "Devices" }).ToArray()) && base.a().EecAoNb())
        {
            return;
        }

        await base.a().AecAoNa(token);
    }

    protected IEditorPresenter GetPresenter()
    {
        return presenter;
    }

    private void SetPresenter(IEditorPresenter editor)
    {
        presenter = editor;
    }

    public override void OnPresented(IEditorPresenter editor)
    {
        SetPresenter(editor);
    }

    /// <summary>
    /// The presenter is cleared first, so GetPresenter returns null after closing.
    /// </summary>
    public override async void OnClose(EditorResult result)
    {
        SetPresenter(null);
        // j runs only when all of these hold: the result is not Delete, the result is not
        // Cancelled while EecAoNb is true, k() is false, and the platform is not Android.
        if (result != EditorResult.Delete && (result != EditorResult.Cancelled || !base.a().EecAoNb()) && !base.a().k() && DeviceHub.GetInstance().GetPlatform() != MobileOS.Android)
        {
            await base.a().j(DeviceHub.GetInstance().GetCancellationToken());
        }
    }

    public async Task ApplyDeviceChanges(CancellationToken token)
    {
        // Runs on a thread-pool thread; the token is checked again only after the push finishes.
        await Task.Run(async () => await SaveChangesIfNeeded(token));
        token.ThrowIfCancellationRequested();

        var removedDevices = new List<Device>();
        // Example: original members [A, B, C] and current [A, C] give removedDevices [B]; a null
        // snapshot gives an empty list.
        if (GetOriginalDevices() != null)
        {
            foreach (var device in GetOriginalDevices())
            {
                if (!gez().Devices.Contains(device))
                {
                    removedDevices.Add(device);
                }
            }
        }

        DeviceHub.GetInstance().RemoveMissingGroupDevices(removedDevices);
        DeviceHub.GetInstance().ReplaceDevice(base.a());
        DeviceHub.GetInstance().GetAppManager().SaveDevicesFileForNormal();
        DeviceHub.GetInstance().GetAppManager().SaveRoomsFileForNormal();
    }

    public override bool IsVisible(string screen, bool isPortrait)
    {
        return base.IsVisible(screen, isPortrait);
    }
}
