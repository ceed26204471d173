/*
 * Pairs a file name with a NewPageType value, both plain auto-properties.
 */
using System;

namespace AlveMex.Data
{
	public class NewPage
	{
		public string FileName { get; set; }

		public NewPageType Type { get; set; }
	}
}
