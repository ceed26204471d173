using System;
namespace AlveMex.Exceptions
{
	/// <summary>
	/// Carries only a message, with no inner exception.
	/// </summary>
	class ExtractException : Exception
	{
		public ExtractException(string message) : base(message)
		{
		}
	}
}
