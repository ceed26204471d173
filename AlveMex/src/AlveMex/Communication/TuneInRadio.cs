using System;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    /// <summary>
    /// Runtime source for Data.TuneInRadio: holds the zip code the TuneIn service of Sonos uses
    /// for local radio. Authorizing it asks for the zip code in the source editor. It runs no
    /// worker loop.
    /// </summary>
    internal class TuneInRadio : BaseDeviceSource
    {
        public new Data.TuneInRadio Data
        {
            get { return base.Data as Data.TuneInRadio; }
        }

        public string ZipCode
        {
            get { return Data.ZipCode; }
            set { Data.ZipCode = value; }
        }

        public TuneInRadio(Data.TuneInRadio data)
            : base(data, null)
        {
        }

        public override bool CanMerge(BaseDeviceSource source)
        {
            return false;
        }

        protected override bool CanConnect => true;

        protected override Task Connect(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }

        protected override Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public override bool RequiresAuthorization()
        {
            return string.IsNullOrEmpty(ZipCode);
        }

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new EditDeviceRequestedEventArgs
            {
                Source = this,
                Editor = new ExistingSourceEditor(this),
                Title = Name
            };
        }
    }
}
