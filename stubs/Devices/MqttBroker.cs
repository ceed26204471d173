// Stand-in for an MQTT broker: MQTTnet.Server on 127.0.0.1, keeping retained messages in memory.
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Server;

namespace AlveMex.Devices
{
    static class MqttBroker
    {
        public static async Task RunAsync(int port, CancellationToken cancellationToken)
        {
            var options = new MqttServerOptionsBuilder()
                .WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
                .WithDefaultEndpointBoundIPV6Address(IPAddress.None)
                .WithDefaultEndpointPort(port)
                .Build();

            using var server = new MqttServerFactory().CreateMqttServer(options);
            server.InterceptingPublishAsync += e =>
            {
                var payload = e.ApplicationMessage.ConvertPayloadToString();
                Console.WriteLine($"{e.ClientId} {e.ApplicationMessage.Topic} {payload}");
                return Task.CompletedTask;
            };
            await server.StartAsync();
            Console.WriteLine($"mqtt broker on 127.0.0.1:{port}");

            await Task.Delay(Timeout.Infinite, cancellationToken).ContinueWith(_ => { });
            await server.StopAsync();
        }
    }
}
