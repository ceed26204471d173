using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveMex.Data;

internal sealed class SpotifyDeviceSource : DeviceBase3
{
	private Device3 account;

	public SpotifyDeviceSource(DeviceHost host, int id, string title, int priority, string serviceUser, string servicePassword, MediaAccount mediaAccount) : base(host, id, title, priority, serviceUser, servicePassword, mediaAccount)
	{
	}

	protected override string GetAccountName()
	{
		return account?.GetAccountName();
	}

	protected override void SetAccountName(string value)
	{
		account.SetAccountName(value);
	}

	protected override string GetAccountNumber()
	{
		return account?.GetAccountNumber();
	}

	protected override void SetAccountNumber(string value)
	{
		account.SetAccountNumber(value);
	}

	/// <summary>
	/// Finds the device owned by the current media account, else claims an unowned one, else
	/// creates, connects and registers a new one.
	/// </summary>
	private async Task<Device3> getAccount()
	{
		IEnumerable<Device3> accounts = DeviceHub.GetInstance().GetDevices<Device3>();
		Device3 account = accounts.FirstOrDefault(IsCurrentAccount);
		if (account == null)
		{
			// An unowned device is one whose owner name is null or empty; the first match is given
			// to this account.
			account = accounts.FirstOrDefault(a => string.IsNullOrEmpty(a.GetOwnerName()));
			if (account != null)
			{
				account.SetOwnerName(GetMediaAccount().GetNickname());
				account.SetOwnerId(GetMediaAccount().GetSerialNumber());
			}
			else
			{
				SpotifyMusic source = new SpotifyMusic();
				source.DisplayName = $"Spotify ({GetMediaAccount().GetNickname()})";
				source.Name = KeyNormalizer.MakeSafeName("Spotify", null);
				source.SonosAccountName = GetMediaAccount().GetNickname();
				source.SonosAccountNumber = GetMediaAccount().GetSerialNumber();
				account = new Device3(source);
				// A new device is added to the hub only after it connects; on failure it is
				// disposed and never registered.
				if (!await account.ConnectAsync())
				{
					account.Dispose();
					throw new DeviceException();
				}

				DeviceHub.GetInstance().AddDevice(account);
				// Listeners are told only when a device was added, not when an existing one was
				// found or claimed.
				DeviceHub.GetInstance().OnSourcesChanged(EventArgs.Empty);
			}
		}

		// A device with no account name or no token is connected again, whichever branch supplied
		// it.
		if (string.IsNullOrEmpty(account.GetAccountName()) || string.IsNullOrEmpty(account.GetToken()))
			if (!await account.ConnectAsync())
				throw new DeviceException();

		return account;
	}

	protected override async Task RefreshAsync()
	{
		await base.RefreshAsync();
		// The base refresh finishes before the account is looked up, and any DeviceException from
		// the lookup reaches the caller.
		account = await this.getAccount();
	}

	protected override Task ResetAsync()
	{
		// Clears both values to empty strings, not null, then saves the settings.
		SetAccountName(string.Empty);
		SetAccountNumber(string.Empty);
		FileNames.SaveSettings();
		return Task.FromResult(0);
	}

	protected override async Task UpdateAccountAsync(string accountName, string accountNumber)
	{
		// An empty or null number leaves the stored one as it is.
		if (!string.IsNullOrEmpty(accountNumber))
			SetAccountNumber(accountNumber);

		if (!string.IsNullOrEmpty(accountName))
		{
			SetAccountName(accountName);
			// Settings are saved only when a name is given, which also saves a number set just
			// above.
			FileNames.SaveSettings();
		}
		else
		{
			// Without a name, the account reloads instead; nothing is saved here.
			await account?.ReloadAccountAsync();
		}
	}

	private bool IsCurrentAccount(Device3 device)
	{
		// Ownership is an exact, case-sensitive match between owner name and nickname.
		return device.GetOwnerName() == GetMediaAccount().GetNickname();
	}
}
