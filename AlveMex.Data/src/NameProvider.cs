/*
 * Accepts only identifier-like names: an ASCII letter or underscore first, then letters, digits or
 * underscores.
 */
using System.Text.RegularExpressions;

namespace AlveMex.Data
{
	public static class NameProvider
	{
		public static bool IsValidName(string name) => Regex.IsMatch(name, @"^[a-zA-Z_][a-zA-Z_0-9]*$");
	}
}
