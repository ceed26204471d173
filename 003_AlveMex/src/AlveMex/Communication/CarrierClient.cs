using System;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Net.Connectivity;

namespace AlveMex.Communication
{
    /// <summary>
    /// Shared runtime base of the Carrier and Bryant cloud sources (InfinityTouchClient,
    /// EvolutionConnexClient): each names its sign-in host and variable generator. The cloud
    /// session protocol is not part of this code base, so connecting and setting values report
    /// that instead of talking to the host.
    /// </summary>
    internal abstract class CarrierClient : BaseDeviceSource
    {
        protected string SsoUrl { get; }

        public new AlveMex.Data.CarrierClient Data => base.Data as AlveMex.Data.CarrierClient;

        protected CarrierClient(AlveMex.Data.CarrierClient data, string ssoUrl, BaseVariableGenerator variableGenerator)
            : base(data, variableGenerator)
        {
            SsoUrl = ssoUrl;
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source)
        {
            return source.GetType() == GetType() && ((CarrierClient)source).Data.Username == Data.Username;
        }

        protected override Task Connect(CancellationToken cancellationToken)
        {
            throw new NotSupportedException($"{Data.Description}: the session with {SsoUrl} is not available in this build.");
        }

        protected override Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            throw new NotSupportedException($"{Data.Description}: the session with {SsoUrl} is not available in this build.");
        }
    }
}
