using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Serialization;
using AlveMex.Communication;
using MQTTnet;
using MQTTnet.Server;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// The rules the device jobs rest on: which runtime source the factory makes for a data source,
    /// how the MQTT source reads a payload and fills a publish template, how a virtual variable
    /// follows a status or a selected variable, how scenes run, and the values scripts get.
    /// </summary>
    public class SourceRulesTests
    {
        /// <summary>
        /// A data source of a kind the app has no runtime for.
        /// </summary>
        public class UnknownSource : Data.BaseDeviceSource
        {
        }

        /// <summary>
        /// A data source derived from one the app runs.
        /// </summary>
        public class DerivedVirtualDevice : Data.VirtualDevice
        {
        }

        [Fact]
        public void FactoryRunsADerivedKindAsItsBaseAndRefusesAnUnknownKind()
        {
            Assert.IsType<VirtualDevice>(DeviceFactory.Create(new DerivedVirtualDevice { Name = "Derived" }));
            var error = Assert.Throws<NotSupportedException>(() => DeviceFactory.Create(new UnknownSource { Name = "Unknown" }));
            Assert.Contains(nameof(UnknownSource), error.Message);
        }

        [Fact]
        public async Task MqttPayloadIsReadByItsPathKindAndThePublishTemplateIsFilled()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var broker = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder()
                .WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback)
                .WithDefaultEndpointBoundIPV6Address(IPAddress.None)
                .WithDefaultEndpointPort(port)
                .Build());
            string published = null;
            broker.InterceptingPublishAsync += e =>
            {
                if (e.ApplicationMessage.Topic == "home/set")
                    published = e.ApplicationMessage.ConvertPayloadToString();
                return Task.CompletedTask;
            };
            await broker.StartAsync();
            try
            {
                var source = new Data.MqttClient { Name = "Mqtt", HostName = "127.0.0.1", Port = port };
                // One JSON path on a topic makes the whole topic JSON: a variable without a path gets the raw payload.
                source.Variables.Add(new Data.MqttVariable { Name = "Mqtt.On", SubscribeTopic = "home/lamp", SubscribePath = "$.on" });
                source.Variables.Add(new Data.MqttVariable { Name = "Mqtt.Missing", SubscribeTopic = "home/lamp", SubscribePath = "$.none" });
                source.Variables.Add(new Data.MqttVariable { Name = "Mqtt.Raw", SubscribeTopic = "home/lamp" });
                source.Variables.Add(new Data.MqttVariable { Name = "Mqtt.Xml", SubscribeTopic = "home/xml", SubscribePath = "/r/t/text()" });
                source.Variables.Add(new Data.MqttVariable { Name = "Mqtt.Text", SubscribeTopic = "home/text", SubscribePath = @"\d+" });
                source.Variables.Add(new Data.MqttVariable
                {
                    Name = "Mqtt.Set",
                    PublishTopic = "home/set",
                    PublishPayload = "{\"state\":\"$AlveMex.Mqtt.Set.RequestedValue\",\"text\":\"$AlveMex.Mqtt.Text.Value\"}",
                });

                await using var run = AppRun.CreateProject(source);
                await run.StartAsync();
                var service = run.CommService;
                Assert.True(await AppRun.Until(() => service.IsVariableSet("Mqtt.On")), "MQTT source connected" + run.Screen);

                var messages = new Dictionary<string, string>
                {
                    ["home/lamp"] = "{\"on\":true,\"level\":5}",
                    ["home/xml"] = "<r><t>7</t></r>",
                    ["home/text"] = "t=42C",
                };
                foreach (var message in messages)
                {
                    await broker.InjectApplicationMessage(new InjectedMqttApplicationMessage(new MqttApplicationMessageBuilder()
                        .WithTopic(message.Key).WithPayload(message.Value).Build()) { SenderClientId = "sensor" });
                }
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Mqtt.Text") == "42"), "regex match: " + service.GetVariableValue("Mqtt.Text"));
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Mqtt.Raw") == messages["home/lamp"]), "raw payload: " + service.GetVariableValue("Mqtt.Raw"));
                Assert.True(await AppRun.Until(() => service.GetVariableValue("Mqtt.Xml") == "7"), "XPath: " + service.GetVariableValue("Mqtt.Xml"));
                Assert.Equal("true", service.GetVariableValue("Mqtt.On"));
                Assert.Equal("", service.GetVariableValue("Mqtt.Missing"));

                await service.SetVariableValueAsync("Mqtt.Set", "ON", true);
                Assert.True(await AppRun.Until(() => published != null), "published");
                Assert.Equal("{\"state\":\"ON\",\"text\":\"42\"}", published);
            }
            finally
            {
                await broker.StopAsync();
                broker.Dispose();
            }
        }

        [Fact]
        public async Task VirtualVariableFollowsItsStatusOrItsSelectedMapping()
        {
            var device = new Data.VirtualDevice { Name = "Virtual" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual.Input", DefaultValue = "A" });
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual.VolumeA", DefaultValue = "10" });
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual.VolumeB", DefaultValue = "20" });
            device.Variables.Add(new Data.VirtualDeviceVariable
            {
                Name = "Virtual.Volume",
                MappingVariable = "Virtual.Input",
                VariableMappings = new ObservableCollection<Data.VariableMapping>
                {
                    new Data.VariableMapping { Value = "A", VariableName = "Virtual.VolumeA" },
                    new Data.VariableMapping { Value = "B", VariableName = "Virtual.VolumeB" },
                },
            });
            device.Variables.Add(new Data.VirtualDeviceVariable
            {
                Name = "Virtual.Shown",
                StatusVariable = "Virtual.VolumeB",
                Actions = new ObservableCollection<Data.VariableAction>
                {
                    new Data.VariableAction { Value = ".*", ActionType = Data.VariableActionType.SetVariable, ActionVariable = "Virtual.Input", ActionValue = "B" },
                },
            });

            await using var run = AppRun.CreateProject(device);
            await run.StartAsync();
            var service = run.CommService;

            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Volume") == "10"), "mirrors the selected variable: " + service.GetVariableValue("Virtual.Volume"));
            Assert.Equal("20", service.GetVariableValue("Virtual.Shown"));
            // A set goes to the selected variable.
            await service.SetVariableValueAsync("Virtual.Volume", "15", true);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.VolumeA") == "15"), "written through: " + service.GetVariableValue("Virtual.VolumeA"));
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Volume") == "15"), "mirror after the write");
            // A status variable keeps its status, but its actions run: they switch the selector.
            await service.SetVariableValueAsync("Virtual.Shown", "99", true);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Input") == "B"), "action ran");
            Assert.Equal("20", service.GetVariableValue("Virtual.Shown"));
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Volume") == "20"), "follows the new selection: " + service.GetVariableValue("Virtual.Volume"));
        }

        /// <summary>
        /// A value cleared (as a source does when its device goes away) while a requested change is still
        /// pending is cleared at once, and no revert brings the old value back.
        /// </summary>
        [Fact]
        public async Task AResetWhileAChangeIsPendingClearsTheValue()
        {
            var device = new Data.VirtualDevice { Name = "Virtual" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual.Level", DefaultValue = "10" });
            await using var run = AppRun.CreateProject(device);
            await run.StartAsync();
            var service = run.CommService;
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Level") == "10"), "default: " + service.GetVariableValue("Virtual.Level"));

            var level = service.GetSources().SelectMany(s => s.Variables).Single(v => v.Name == "Virtual.Level");
            run.OnMainLoop(() => level.ApplyPendingChange("40"));
            Assert.Equal("40", service.GetVariableValue("Virtual.Level"));
            run.OnMainLoop(() => level.ResetVariable());
            Assert.Null(service.GetVariableValue("Virtual.Level"));
            Assert.False(level.PendingChange);
        }

        [Fact]
        public async Task ASceneRunsByItsSceneNameOrItsTriggerAndAnUnknownSceneNameIsRefused()
        {
            var device = new Data.VirtualDevice { Name = "Virtual" };
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual.Mode", DefaultValue = "day" });
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual.Light", DefaultValue = "off" });
            await using var run = AppRun.CreateProject(device);
            var scenes = new Data.Scenes();
            scenes.Items.Add(new Data.Scene
            {
                Name = "Evening",
                DisplayName = "Evening",
                Triggers = new ObservableCollection<Data.X.Trigger> { new Data.X.Trigger { Binding = "{Binding Virtual.Mode}", Value = "night" } },
                Actions = new ObservableCollection<Data.X.ActionBase> { new Data.X.DataAction { Binding = "{Binding Virtual.Light}", Value = "on" } },
            });
            using (var stream = File.Create(Path.Combine(run.ProjectPath, Data.Scenes.FileName)))
            {
                new XmlSerializer(typeof(Data.Scenes)).Serialize(stream, scenes);
            }
            await run.StartAsync();
            var service = run.CommService;
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Light") == "off"));
            Assert.Equal("Evening", service.GetVariableValue("Evening.DisplayName"));

            await service.SetVariableValueAsync("Evening.Scene", "", true);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Light") == "on"), "run by name: " + service.GetVariableValue("Virtual.Light") + run.Screen);

            await service.SetVariableValueAsync("Virtual.Light", "off", true);
            await service.SetVariableValueAsync("Virtual.Mode", "night", true);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Light") == "on"), "run by its trigger: " + service.GetVariableValue("Virtual.Light") + run.Screen);

            var error = await Assert.ThrowsAsync<Exception>(() => service.SetVariableValueAsync("Morning.Scene", "", true));
            Assert.Contains("Morning.Scene", error.Message);
        }

        [Fact]
        public async Task ScriptsGetValuesInTheirTypes()
        {
            var device = new Data.VirtualDevice { Name = "Virtual" };
            device.Variables.Add(new Data.VirtualDeviceVariable
            {
                Name = "Virtual.Light",
                DefaultValue = "off",
                ValueChanged = "App.SetDeviceAttribute('Virtual.Log', e.OldValue + '->' + e.NewValue)",
            });
            device.Variables.Add(new Data.VirtualDeviceVariable { Name = "Virtual.Log", DefaultValue = "" });
            var plugin = new Data.Plugin { Name = "Plug", FileName = "dimmer.plugin" };
            plugin.Devices.Add(new Data.Device { Id = "1", Name = "Lamp", DisplayName = "Lamp", Capabilities = "SwitchLevel" });
            await using var run = AppRun.CreateProject(device, plugin);
            // The dimmer answers a number with the next level and anything else with -1.
            File.WriteAllText(Path.Combine(run.ScriptsPath, "dimmer.plugin"), @"
plugin.Name = 'Dimmer';
plugin.PollingInterval = -1;
plugin.OnPoll = function () { plugin.Devices['1'].Level = 10; };
plugin.OnChangeRequest = function (device, attribute, value) { device.Level = typeof value == 'number' ? value + 1 : -1; };
");
            await run.StartAsync();
            var service = run.CommService;

            // A variable's ValueChanged script sees the old and the new value.
            await service.SetVariableValueAsync("Virtual.Light", "on", true);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Virtual.Log") == "off->on"), "ValueChanged: " + service.GetVariableValue("Virtual.Log") + run.Screen);

            // A plugin gets numeric text as a number, but text with a leading zero as text.
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Lamp.Level") == "10%"), "polled level: " + service.GetVariableValue("Lamp.Level") + run.Screen);
            await service.SetVariableValueAsync("Lamp.Level", "50", true);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Lamp.Level") == "51%"), "number: " + service.GetVariableValue("Lamp.Level"));
            await service.SetVariableValueAsync("Lamp.Level", "05", true);
            Assert.True(await AppRun.Until(() => service.GetVariableValue("Lamp.Level") == "-1%"), "leading zero: " + service.GetVariableValue("Lamp.Level"));
        }
    }
}
