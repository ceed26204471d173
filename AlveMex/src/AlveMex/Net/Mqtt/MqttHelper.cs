using System;
using System.Text.RegularExpressions;

namespace AlveMex.Net.Mqtt
{
	static class MqttHelper
	{
		/// <summary>
		/// Keeps only ASCII letters and digits. For example, "my-phone_1" becomes "myphone1".
		/// </summary>
		public static string GenerateClientID(string id)
		{
			return Regex.Replace(id, "[^a-zA-Z0-9]", "");
		}
	}
}
