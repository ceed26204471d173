/*
 * An exception carrying a string error code set at construction, with the action name and
 * arguments settable afterwards.
 */
using System;
using System.Collections.Generic;

namespace AlveMex.Net.Upnp
{
  internal class ServiceException : Exception
  {
    public ServiceException(string errorCode, string message)
      : base(message)
    {
      ErrorCode = errorCode;
    }

    public string ErrorCode { get; private set; }
    public string Action { get; set; }
    public IEnumerable<KeyValuePair<string, object>> Arguments { get; set; }
  }
}
