using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;

/// <summary>
/// Reads the ThirdPartyMediaServersX state variable of the ZoneGroupTopology service.
/// </summary>
internal sealed class ZoneGroupTopologyService : UpnpServiceBase
{
  private string _ThirdPartyMediaServersUdn;
  private TaskCompletionSource<bool> _TaskGetProperty;

  public ZoneGroupTopologyService(Device device) :
    base(device, "urn:upnp-org:serviceId:ZoneGroupTopology")
  {
    _TaskGetProperty = new TaskCompletionSource<bool>();
  }

  /// <summary>
  /// Despite its name, returns the stored third-party media server list.
  /// </summary>
  public string GetCancellationToken()
  {
    return _ThirdPartyMediaServersUdn;
  }

  public void SetThirdPartyMediaServers(string value)
  {
    _ThirdPartyMediaServersUdn = value;
  }

  protected override void ProcessEventProperty(string serviceName, XmlReader xmlReader)
  {
    string _propertyname = xmlReader.Name;

    string _propertyValue = xmlReader.ReadElementContentAsString();
    // An empty value is ignored, so the fetch keeps waiting until a non-empty list arrives.
    if (_propertyname == "ThirdPartyMediaServersX" && !string.IsNullOrEmpty(_propertyValue))
    {
      // The first value completes the fetch; later values only replace the stored string.
      if (!_TaskGetProperty.Task.IsCompleted)
        _TaskGetProperty.SetResult(true);

      SetThirdPartyMediaServers(_propertyValue);
    }
  }

  public async Task<string> FetchThirdPartyMediaServersAsync(CancellationToken token)
  {
    // Waits until the list has been received, or until the token is cancelled.
    await _TaskGetProperty.Task.WithCancellation(token);

    return GetCancellationToken();
  }
}
