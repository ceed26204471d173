using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen;
using AlveMex.Settings;

namespace AlveMex.Communication;

/// <summary>
/// The Spotify service of a Sonos account: its requests carry the name and number of the
/// household's SpotifyMusic source (its Spotify sign-in) as the account's token and key.
/// </summary>
internal sealed class SpotifyMusicService : SonosMusicService
{
	private SpotifyMusic account;

	public SpotifyMusicService(SonosDevice device, int id, string name, int type, string uri, string manifestUri, SonosAccount account = null) : base(device, id, name, type, uri, manifestUri, account)
	{
	}

	protected override string AccessToken
	{
		get { return account?.AccountName; }
		set { account.AccountName = value; }
	}

	protected override string RefreshToken
	{
		get { return account?.AccountNumber; }
		set { account.AccountNumber = value; }
	}

	/// <summary>
	/// Finds the source owned by the current Sonos account, else claims an unowned one, else
	/// creates, connects and registers a new one.
	/// </summary>
	private async Task<SpotifyMusic> getAccount()
	{
		IEnumerable<SpotifyMusic> accounts = DeviceService.Current.GetSources<SpotifyMusic>();
		SpotifyMusic account = accounts.FirstOrDefault(IsCurrentAccount);
		if (account == null)
		{
			// An unowned source is one whose owner name is null or empty; the first match is given
			// to this account.
			account = accounts.FirstOrDefault(a => string.IsNullOrEmpty(a.Data.SonosAccountName));
			if (account != null)
			{
				account.Data.SonosAccountName = Account.Nickname;
				account.Data.SonosAccountNumber = Account.SerialNumber;
			}
			else
			{
				AlveMex.Data.SpotifyMusic source = new AlveMex.Data.SpotifyMusic();
				source.DisplayName = $"Spotify ({Account.Nickname})";
				source.Name = NameGenerator.GenerateDeviceSourceName("Spotify", null);
				source.SonosAccountName = Account.Nickname;
				source.SonosAccountNumber = Account.SerialNumber;
				account = new SpotifyMusic(source);
				// A new source is added to the service only after it connects; on failure it is
				// disposed and never registered.
				try
				{
					await account.AuthorizeAndConnect(CancellationToken.None);
				}
				catch
				{
					account.Dispose();
					throw;
				}

				DeviceService.Current.AddNewDevice(account);
				// Listeners are told only when a source was added, not when an existing one was
				// found or claimed.
				DeviceService.Current.OnDeviceSettingsChanged(EventArgs.Empty);
			}
		}

		// A source with no account name or no token is connected again, whichever branch supplied
		// it.
		if (string.IsNullOrEmpty(account.AccountName) || string.IsNullOrEmpty(account.Token))
			await account.AuthorizeAndConnect(CancellationToken.None);

		return account;
	}

	protected override async Task PrepareSoapAction()
	{
		await base.PrepareSoapAction();
		// The base preparation finishes before the account is looked up, and any error from the
		// lookup reaches the caller.
		account = await this.getAccount();
	}

	protected override Task HandleAuthTokenExpired()
	{
		// Clears both values to empty strings, not null, then saves the settings.
		AccessToken = string.Empty;
		RefreshToken = string.Empty;
		DeviceSettings.Save();
		return Task.FromResult(0);
	}

	protected override async Task HandleTokenRefreshRequired(string authToken, string privateKey)
	{
		// An empty or null number leaves the stored one as it is.
		if (!string.IsNullOrEmpty(privateKey))
			RefreshToken = privateKey;

		if (!string.IsNullOrEmpty(authToken))
		{
			AccessToken = authToken;
			// Settings are saved only when a name is given, which also saves a number set just
			// above.
			DeviceSettings.Save();
		}
		else
		{
			// Without a name, the account is read again instead; nothing is saved here.
			await account?.AuthorizeAndConnect(CancellationToken.None);
		}
	}

	private bool IsCurrentAccount(SpotifyMusic source)
	{
		// Ownership is an exact, case-sensitive match between owner name and nickname.
		return source.Data.SonosAccountName == Account.Nickname;
	}
}
