using System;
namespace AlveMex.Exceptions
{
	/// <summary>
	/// Has no message, so only its type identifies it.
	/// </summary>
	class HiddenException : Exception
	{
		public HiddenException()
		{
		}
	}
}
