// Stand-in for the devices and brokers AlveMex talks to: `<mode> <port>` serves one of them on 127.0.0.1 until Ctrl+C or SIGTERM.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Devices
{
    static class Program
    {
        static async Task<int> Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[1], out int port))
            {
                Console.Error.WriteLine("usage: Devices <mode> <port>   modes: mqtt, homeassistant [token] [states.json], sonos [ssdpPort], hubitat [appId] [token], harmony, homeseer [user] [password], wemo [ssdpPort], knx [group=value ...], rtsp, cast [mdnsPort], onvif [name], mediaserver [ssdpPort], heos, denon, webos [wakePort], cloud [user] [password]");
                return 2;
            }

            using var stop = new CancellationTokenSource();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Cancel(); };

            switch (args[0])
            {
                case "mqtt":
                    await MqttBroker.RunAsync(port, stop.Token);
                    return 0;
                case "sonos":
                    await SonosPlayer.RunAsync(port, stop.Token, args.Length > 2 ? int.Parse(args[2]) : 1900);
                    return 0;
                case "homeassistant":
                    await HomeAssistantHub.RunAsync(port, args.Length > 2 ? args[2] : "alvemex", args.Length > 3 ? args[3] : null, stop.Token);
                    return 0;
                case "hubitat":
                    await HubitatHub.RunAsync(port, args.Length > 2 ? args[2] : "1", args.Length > 3 ? args[3] : "alvemex", stop.Token);
                    return 0;
                case "harmony": await HarmonyHub.RunAsync(port, stop.Token); return 0;
                case "homeseer": await HomeSeerServer.RunAsync(port, args.Length > 2 ? args[2] : null, args.Length > 3 ? args[3] : null, stop.Token); return 0;
                case "wemo": await WemoSwitch.RunAsync(port, args.Length > 2 ? int.Parse(args[2]) : 1900, stop.Token); return 0;
                case "knx": await KnxGateway.RunAsync(port, args[2..], stop.Token); return 0;
                case "rtsp": await RtspCamera.RunAsync(port, stop.Token); return 0;
                case "cast": await CastDevice.RunAsync(port, args.Length > 2 ? int.Parse(args[2]) : 5353, stop.Token); return 0;
                case "onvif":
                    await OnvifCamera.RunAsync(port, args.Length > 2 ? args[2] : "Front Door", stop.Token);
                    return 0;
                case "mediaserver": await MediaServer.RunAsync(port, args.Length > 2 ? int.Parse(args[2]) : 1900, stop.Token); return 0;
                case "heos": await HeosSpeaker.RunAsync(port, stop.Token); return 0;
                case "denon": await DenonReceiver.RunAsync(port, stop.Token); return 0;
                case "cloud": await Cloud.RunAsync(port, args.Length > 2 ? args[2] : "alvemex@example.com", args.Length > 3 ? args[3] : "secret", stop.Token); return 0;
                case "webos": await WebOSTV.RunAsync(port, args.Length > 2 ? int.Parse(args[2]) : 7, stop.Token); return 0;
                default:
                    Console.Error.WriteLine("unknown mode: " + args[0]);
                    return 2;
            }
        }
    }
}
