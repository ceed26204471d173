/*
 * A separate exception type that carries only a message and adds no data.
 */
using System;

namespace AlveMex.Communication
{
	internal class LyricTooManyRequestsException : Exception
	{
		public LyricTooManyRequestsException(string message) : base(message)
		{
		}
	}
}
