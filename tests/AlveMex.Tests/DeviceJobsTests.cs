using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using MQTTnet.Server;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// The device jobs, each on a project the app loads and starts as on the phone.
    /// </summary>
    public class DeviceJobsTests
    {
        [Fact]
        public async Task VirtualDeviceKeepsAControlsValueAndRunsItsActions()
        {
            var device = new Data.VirtualDevice { Name = "Virtual" };
            device.Variables.Add(new Data.VirtualDeviceVariable
            {
                Name = "Virtual.Light",
                DefaultValue = "off",
                Actions = new ObservableCollection<Data.VariableAction>
                {
                    new Data.VariableAction { Value = "^on$", ActionType = Data.VariableActionType.SetVariable, ActionVariable = "Virtual.Status", ActionValue = "lit" },
                },
            });
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual.Status", DefaultValue = "dark" });

            await using var run = AppRun.CreateProject(device);
            await run.StartAsync();
            var service = run.CommService;

            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Light") == "off"), "default value");
            // The start page is shown: the app wrote the current page's system variables.
            Assert.True(await AppRun.Until(() => service.GetVariableValue("CurrentPage.FileName") == "Home.xaml"), "CurrentPage.FileName: " + service.GetVariableValue("CurrentPage.FileName") + run.Screen);
            Assert.Equal("Home", service.GetVariableValue("CurrentPage.Title"));

            // As a DataAction on a control sets it.
            await service.SetVariableValueAsync("Virtual.Light", "on", true);
            Assert.Equal("on", service.GetVariableValue("Virtual.Light"));
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Status") == "lit"), "the action set Virtual.Status");
            await service.SetVariableValueAsync("Virtual.Light", "off", true);
            Assert.Equal("lit", service.GetVariableValue("Virtual.Status"));

            // The start page's idle timeout is one second; a touch ends the idle state.
            Assert.True(await AppRun.Until(() => service.GetVariableValue("App.IsIdle") == "True"), "App.IsIdle after the idle timeout");
            run.OnMainLoop(run.Manager.OnUserInteraction);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("App.IsIdle") == "False"), "App.IsIdle after a touch");
        }

        [Fact]
        public async Task MqttSourceTakesSubscribedValuesAndPublishesSetValues()
        {
            // A free port on 127.0.0.1 for the broker (IPv4 loopback only).
            int port = LanSourcesTests.FreePort();
            var broker = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder()
                .WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
                .WithDefaultEndpointBoundIPV6Address(IPAddress.None)
                .WithDefaultEndpointPort(port)
                .Build());
            string published = null;
            broker.InterceptingPublishAsync += e =>
            {
                if (e.ApplicationMessage.Topic == "home/cmd")
                    published = e.ApplicationMessage.ConvertPayloadToString();
                return Task.CompletedTask;
            };
            await broker.StartAsync();
            try
            {
                var source = new Data.MqttClient { Name = "Mqtt", HostName = "127.0.0.1", Port = port };
                source.Variables.Add(new Data.MqttVariable { Name = "Mqtt.Temp", SubscribeTopic = "home/temp", SubscribePath = "$.sensor.value" });
                source.Variables.Add(new Data.MqttVariable { Name = "Mqtt.Cmd", SubscribeTopic = "home/cmd/state", PublishTopic = "home/cmd" });

                await using var run = AppRun.CreateProject(source);
                await run.StartAsync();
                var service = run.CommService;

                // Set once the source has connected and subscribed.
                Assert.True(await AppRun.Until(() => service.IsVariableSet("Mqtt.Temp")), "MQTT source connected" + run.Screen);
                await broker.InjectApplicationMessage(new InjectedMqttApplicationMessage(new MqttApplicationMessageBuilder()
                    .WithTopic("home/temp").WithPayload("{\"sensor\":{\"value\":21.5}}").Build()) { SenderClientId = "sensor" });
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Mqtt.Temp") == "21.5"), "value by JSON path: " + service.GetVariableValue("Mqtt.Temp"));

                await service.SetVariableValueAsync("Mqtt.Cmd", "ON", true);
                Assert.True(await AppRun.Until(() => published == "ON"), "published: " + published);
            }
            finally
            {
                await broker.StopAsync();
                broker.Dispose();
            }
        }

        [Fact]
        public async Task PluginSourceConnectsPollsAddsADeviceAndAnswersAChange()
        {
            var source = new Data.Plugin { Name = "Plug", FileName = "test.plugin" };
            await using var run = AppRun.CreateProject(source);
            File.WriteAllText(Path.Combine(run.ScriptsPath, "test.plugin"), @"
plugin.Name = 'TestPlugin';
plugin.PollingInterval = 100;
var state = null;
plugin.OnPoll = function () {
    var lamp = plugin.Devices['1'];
    if (lamp) {
        if (state === null) state = 'On';
        lamp.Switch = state;
    }
};
plugin.OnSynchronizeDevices = function () {
    var lamp = new Device();
    lamp.Id = '1';
    lamp.DisplayName = 'Lamp';
    lamp.Capabilities = ['Switch'];
    lamp.Attributes = [];
    plugin.Devices[lamp.Id] = lamp;
};
plugin.OnChangeRequest = function (device, attribute, value) {
    if (attribute == 'Switch') {
        state = value;
        device.Switch = value;
    }
};
");
            await run.StartAsync();
            var service = run.CommService;
            var plugin = service.FindDeviceByName("Plug");
            Assert.True(await AppRun.Until(() => plugin.IsConnected), "plugin connected" + run.Screen);

            // As the source editor does: the device objects are synchronised, then the variables reloaded.
            Assert.True(await plugin.SyncDeviceObjects(CancellationToken.None));
            var lamp = Assert.Single(plugin.Data.Devices);
            Assert.Equal(("Lamp", "Switch"), (lamp.Name, lamp.Capabilities));
            service.ReloadSourceVariables(plugin);
            Assert.True(service.IsValidVariable("Lamp.Switch"));
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Lamp.Switch") == "On"), "polled value: " + service.GetVariableValue("Lamp.Switch"));

            await service.SetVariableValueAsync("Lamp.Switch", "Off", true);
            // The new value is the one the script's answer reports (a plugin source shows no requested value of its own).
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Lamp.Switch") == "Off"), "answered change: " + service.GetVariableValue("Lamp.Switch"));
        }

        [Fact]
        public async Task PluginPostsATextBodyWithAContentTypeThatNamesItsCharset()
        {
            int port = LanSourcesTests.FreePort();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            string received = null;
            _ = Task.Run(async () =>
            {
                var context = await server.GetContextAsync();
                received = context.Request.ContentType;
                var answer = System.Text.Encoding.UTF8.GetBytes("On");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            });

            var source = new Data.Plugin { Name = "Plug", FileName = "post.plugin" };
            source.Devices.Add(new Data.Device { Id = "1", Name = "Lamp", DisplayName = "Lamp", Capabilities = "Switch" });
            await using var run = AppRun.CreateProject(source);
            File.WriteAllText(Path.Combine(run.ScriptsPath, "post.plugin"), @"
plugin.Name = 'Poster';
plugin.PollingInterval = -1;
plugin.OnPoll = function () {
    var r = new HTTPClient().post('http://127.0.0.1:" + port + @"/state', '{""on"":true}', { headers: { 'Content-Type': 'application/json; charset=utf-8' } });
    plugin.Devices['1'].Switch = r.data;
};
");
            await run.StartAsync();
            var service = run.CommService;
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Lamp.Switch") == "On"), "answer of the post: " + service.GetVariableValue("Lamp.Switch") + run.Screen);
            Assert.Equal("application/json; charset=utf-8", received);
        }
    }
}
