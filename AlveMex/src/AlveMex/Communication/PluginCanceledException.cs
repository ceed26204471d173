/*
 * Defines an internal exception whose only constructor requires both a message and the underlying
 * cause.
 */
using System;

namespace AlveMex.Communication
{
	class PluginCanceledException : Exception
	{
		public PluginCanceledException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
