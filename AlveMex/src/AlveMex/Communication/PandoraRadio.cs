using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen;
using AlveMex.Exceptions;

namespace AlveMex.Communication
{
    /// <summary>
    /// Runtime source for Data.PandoraRadio: the Pandora sign-in of one Pandora account of the
    /// Sonos household (SonosAccountNumber = the account's serial number). Sonos uses it to send
    /// like/dislike feedback for the playing Pandora track. It runs no worker loop.
    /// </summary>
    internal class PandoraRadio : BaseDeviceSource
    {
        readonly PandoraSharp.Pandora _pandora = new PandoraSharp.Pandora();

        public new Data.PandoraRadio Data
        {
            get { return base.Data as Data.PandoraRadio; }
        }

        public PandoraRadio(Data.PandoraRadio data)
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
            return _pandora.LoginAsync(Data.Username, Data.Password, cancellationToken);
        }

        protected override Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public override bool RequiresAuthorization()
        {
            return string.IsNullOrEmpty(Data.Username) || string.IsNullOrEmpty(Data.Password);
        }

        public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
        {
            return new UsernameAndPasswordRequestedEventArgs
            {
                Title = !string.IsNullOrEmpty(Data.SonosAccountName) ? "Pandora (" + Data.SonosAccountName + ")" : "Pandora",
                UsernameCodeHandler = Login
            };
        }

        async Task Login(string username, string password, CancellationToken cancellationToken)
        {
            await _pandora.LoginAsync(username, password, cancellationToken);
            Data.Username = username;
            Data.Password = password;
        }

        public async Task AddFeedback(string stationToken, string trackToken, PandoraSharp.SongRating rating)
        {
            if (!_pandora.IsLoggedIn)
            {
                await _pandora.LoginAsync(Data.Username, Data.Password, CurrentCancellationToken);
            }
            await _pandora.AddFeedbackAsync(stationToken, trackToken, rating, CurrentCancellationToken);
        }

        /// <summary>
        /// The Pandora source of the Sonos account: the one holding its serial number, else a new
        /// one, added only after the user signed in.
        /// </summary>
        public static async Task<PandoraRadio> GetPandoraDevice(SonosAccount account)
        {
            var device = DeviceService.Current.GetSources<PandoraRadio>().FirstOrDefault(x => x.Data.SonosAccountNumber == account.SerialNumber);
            if (device == null)
            {
                var data = new AlveMex.Data.PandoraRadio();
                data.Name = NameGenerator.GenerateDeviceSourceName(data.DisplayName, null);
                data.SonosAccountName = account.Nickname;
                data.SonosAccountNumber = account.SerialNumber;
                data.Username = account.Username;
                device = new PandoraRadio(data);
                if (await device.Authorize())
                {
                    DeviceService.Current.AddNewDevice(device);
                    DeviceService.Current.OnDeviceSettingsChanged(EventArgs.Empty);
                }
                else
                {
                    device.Dispose();
                    throw new HiddenException();
                }
            }
            else if (device.RequiresAuthorization() && !await device.Authorize())
            {
                throw new HiddenException();
            }
            return device;
        }
    }
}
