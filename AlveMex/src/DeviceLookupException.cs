using System;

/// <summary>
/// Raised when a device cannot be found.
/// </summary>
internal sealed class DeviceLookupException : Exception
{
  public DeviceLookupException(string message)
    : base(message)
  {
  }
}
