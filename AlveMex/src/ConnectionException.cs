using System;

/// <summary>
/// Raised when a connection fails.
/// </summary>
internal sealed class ConnectionException : Exception
{
  public ConnectionException(string message) : base (message)
  {
  }
}
