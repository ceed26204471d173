/*
 * Turns a discovery reply and the sender's address into host, port, model and identifier fields.
 */
using System;
using System.Text.RegularExpressions;
using System.Net;

namespace AlveMex.Communication {

  internal class IscpDeviceFoundArgs:EventArgs {
    internal String Host { get; set; }
    internal String Identifier { get; set; }
    internal String Model { get; set; }
    internal int Port { get; set; }

    public IscpDeviceFoundArgs(IPAddress address,string response) {
      // E.g. "!1ECNABC/60128/XX/001122334455" gives Model "ABC", Port 60128, Identifier
      // "001122334455"; without a match the port group is empty and int.Parse throws
      // FormatException.
      GroupCollection groups = Regex.Match(response.Trim(),@"!(?<category>\d)ECN(?<model>[^/]*)/(?<port>\d{5})/(?<area>\w{2})/(?<mac>.{0,12})").Groups;
      Port = int.Parse(groups["port"].Value);
      Model = groups["model"].Value;
      Identifier = groups["mac"].Value;
      Host = address.ToString();
    }

    public override string ToString() {
      return String.Join(":",Host,Port);
    }

  }
}
