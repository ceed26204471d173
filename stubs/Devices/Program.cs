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
                Console.Error.WriteLine("usage: Devices <mode> <port>   modes: mqtt, homeassistant [token] [states.json], sonos, hubitat [appId] [token]");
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
                    await SonosPlayer.RunAsync(port, stop.Token);
                    return 0;
                case "homeassistant":
                    await HomeAssistantHub.RunAsync(port, args.Length > 2 ? args[2] : "alvemex", args.Length > 3 ? args[3] : null, stop.Token);
                    return 0;
                case "hubitat":
                    await HubitatHub.RunAsync(port, args.Length > 2 ? args[2] : "1", args.Length > 3 ? args[3] : "alvemex", stop.Token);
                    return 0;
                case "mediaserver": await MediaServer.RunAsync(port, args.Length > 2 ? int.Parse(args[2]) : 1900, stop.Token); return 0;
                default:
                    Console.Error.WriteLine("unknown mode: " + args[0]);
                    return 2;
            }
        }
    }
}
