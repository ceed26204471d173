using AlveMex.Communication;

namespace AlveMex.Log
{
	static class Logger
	{
		/// <summary>
		/// Errors are shown to the user as a toast through DeviceService.
		/// </summary>
		public static void LogError(string message)
		{
			DeviceService.Current.DisplayToast(message);
		}
	}
}
