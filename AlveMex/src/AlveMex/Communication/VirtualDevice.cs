/*
 * Acts as a device source with no hardware behind it: connecting completes at once, writes need no
 * delay and may run concurrently, and each value set from the view goes to the matching
 * VirtualDeviceVariable. Once all variables have loaded, each one is initialized. Merging and
 * object syncing are refused.
 */
using AlveMex.Data;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    class VirtualDevice : BaseDeviceSource
    {
        protected override bool CanRunConcurrentSetVariableCalls => true;

        /// <summary>
        /// The as-cast yields null if the base data is another type.
        /// </summary>
        public new AlveMex.Data.VirtualDevice Data => base.Data as AlveMex.Data.VirtualDevice;

        protected override bool CanConnect => true;

        public VirtualDevice(AlveMex.Data.VirtualDevice data) : base(
            data, new DefaultVariableGenerator()) {}

        public override bool CanMerge(BaseDeviceSource source)
        {
            return false;
        }

        public override bool CanSyncDeviceObjects => false;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new VirtualDeviceVariable(data as AlveMex.Data.VirtualDeviceVariable);
        }

        public override int DelayBetweenConsecutiveWrites => 0;

        public override void FinishedLoadingAllVariables()
        {
            // The foreach casts each element, so a variable of another type throws
            // InvalidCastException.
            foreach (VirtualDeviceVariable v in this.Variables)
                v.Initialize();
        }
        protected override Task Connect(CancellationToken cancellationToken)
        {
            // An already completed task, so awaiting Connect finishes synchronously.
            return Task.FromResult(0);
        }
        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, 
            CancellationToken cancellationToken)
        {
            await ((VirtualDeviceVariable)variable).SetVirtualValue(value, cancellationToken);
        }
    }
}
