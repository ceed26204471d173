/*
 * Edits an existing WebOS TV source: it hides the device list from the editor, syncs the name
 * before saving and leaves the rest of saving to the base editor.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using AlveMex.Data;

namespace AlveMex.Communication
{
    sealed class WebOSTVEditor : ExistingSourceEditor
    {
        public WebOSTVEditor(BaseDeviceSource source)
            : base(source)
        {
        }

        // When the save begins, copies the DisplayName
        // edited here to the real device definition
        public override Task<bool> Save(CancellationToken cancellationToken)
        {
            // When SourceData or its device list is null or empty, no name is copied, but the base
            // save still runs.
            var device = this.SourceData?.Devices?.FirstOrDefault();
            if (device != null)
                device.DisplayName = this.SourceData.DisplayName;

            return base.Save(cancellationToken);
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            // The Devices property is always hidden, whatever visibility the caller passes in.
            if (propertyName == nameof(AlveMex.Data.WebOSTV.Devices))
                return false;

            return base.IsVisible(propertyName, visible);
        }
    }
}
