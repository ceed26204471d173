using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AlveMex.Data;
using Xunit;

namespace AlveMex.Tests
{
    /// <summary>
    /// Writes a project folder with the AlveMex.Data classes and reads it back with their own Load
    /// methods (pages with the page serializers and the prefixes page files use).
    /// </summary>
    public class ProjectFilesTests
    {
        private static void Write<T>(string file, T value, XmlSerializerNamespaces ns = null)
        {
            using (var stream = File.Create(file))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value, ns);
            }
        }

        private static T ReadPage<T>(string file)
        {
            using (var stream = File.OpenRead(file))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        private static void Load(string file, System.Action<Stream> load)
        {
            using (var stream = File.OpenRead(file))
            {
                load(stream);
            }
        }

        private static XmlSerializerNamespaces PageNamespaces()
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("", Namespaces.MicrosoftPresentation);
            ns.Add("x", Namespaces.MicrosoftXaml);
            ns.Add("hr", Namespaces.AlveMexXaml);
            return ns;
        }

        [Fact]
        public void ProjectIsReadBackWithTheSameValues()
        {
            var dir = Directory.CreateTempSubdirectory("alvemex").FullName;
            try
            {
                Directory.CreateDirectory(Path.Combine(dir, "Pages"));
                Write(Path.Combine(dir, "Pages", "MainPage.xaml"), new NavigationPage
                {
                    Title = "AlveMex",
                    MenuItems = new ObservableCollection<NavigationItem>
                    {
                        new NavigationItem { Title = "Home", Page = "Home.xaml" },
                        new NavigationItem { Title = "Lights", Page = "Lights.xaml" },
                    },
                }, PageNamespaces());
                Write(Path.Combine(dir, "Pages", "Home.xaml"), new AlveMexContentPage
                {
                    Title = "Home",
                    Content = new StackPanel
                    {
                        Orientation = "Vertical",
                        Items = new List<BaseControl1>
                        {
                            new Button
                            {
                                Text = "Toggle",
                                Triggers = new List<TriggerBase>
                                {
                                    new EventTrigger
                                    {
                                        Event = "Clicked",
                                        Actions = new List<ActionBase> { new DataAction { Binding = "Http1.Power", Value = "1" } },
                                    },
                                },
                            },
                            new Label { Text = "{Binding Mqtt1.Temp}" },
                        },
                    },
                }, PageNamespaces());

                var http = new HttpClient { Name = "Http1", URI = "http://127.0.0.1:8080" };
                http.Devices.Add(new Device { Name = "Lamp", DisplayName = "Lamp", Id = "1", DeviceTypeEnum = DeviceTypeEnum.Light, Capabilities = "Switch\rSwitchLevel" });
                http.Variables.Add(new HttpVariable { Name = "Power", Method = HttpMethod.GET, URI = "/power", StatusSource = HttpStatusSource.VariableRequest, StatusPath = "$.on" });
                var mqtt = new MqttClient { Name = "Mqtt1", HostName = "127.0.0.1" };
                mqtt.Variables.Add(new MqttVariable { Name = "Temp", SubscribeTopic = "home/temp", PublishTopic = "home/temp/set" });
                Write(Path.Combine(dir, Devices.FileName), new Devices
                {
                    Version = "1.0",
                    Sources = new ObservableCollection<BaseDeviceSource> { http, mqtt },
                });

                var groups = new Groups();
                groups.Collections.Add(new GroupCollection
                {
                    Name = "Rooms",
                    Groups = new ExtendedObservableCollection<Group>
                    {
                        new Group { Name = "Kitchen", Devices = new ExtendedObservableCollection<GroupDevice> { new GroupDevice { DeviceName = "Lamp" } } },
                    },
                });
                Write(Path.Combine(dir, Groups.FileName), groups);

                var scenes = new Scenes();
                scenes.Items.Add(new Scene
                {
                    Name = "Evening",
                    Triggers = new ObservableCollection<Data.X.Trigger> { new Data.X.Trigger { Binding = "{Binding Mqtt1.Temp}", Value = "20" } },
                    Actions = new ObservableCollection<Data.X.ActionBase> { new Data.X.DataAction { Binding = "{Binding Http1.Power}", Value = "1" } },
                });
                Write(Path.Combine(dir, Scenes.FileName), scenes);

                var mainPage = ReadPage<NavigationPage>(Path.Combine(dir, "Pages", "MainPage.xaml"));
                Assert.Equal(new[] { "Home.xaml", "Lights.xaml" }, mainPage.MenuItems.Select(x => x.Page));
                var home = ReadPage<AlveMexContentPage>(Path.Combine(dir, "Pages", "Home.xaml"));
                var children = ((StackPanel)home.Content).Items;
                var action = (DataAction)((EventTrigger)((Button)children[0]).Triggers.Single()).Actions.Single();
                Assert.Equal(("Http1.Power", "1"), (action.Binding, action.Value));
                Assert.Equal("{Binding Mqtt1.Temp}", ((Label)children[1]).Text);

                Load(Path.Combine(dir, Devices.FileName), Devices.Load);
                var sources = Devices.Current.Sources;
                Assert.Equal("http://127.0.0.1:8080", sources.OfType<HttpClient>().Single().URI);
                Assert.Equal("$.on", sources[0].Variables.OfType<HttpVariable>().Single().StatusPath);
                Assert.Equal("home/temp", sources.OfType<MqttClient>().Single().Variables.OfType<MqttVariable>().Single().SubscribeTopic);
                var lamp = sources[0].Devices.Single();
                Assert.Equal(DeviceTypeEnum.Light, lamp.DeviceTypeEnum);
                Assert.Equal(new[] { "Switch", "SwitchLevel" }, lamp.GetCapabilitiesArray());

                Load(Path.Combine(dir, Groups.FileName), Groups.Load);
                var groupDevice = Groups.GetGroup("Kitchen").Devices.Single();
                groupDevice.Device = Devices.GetDevice(groupDevice.DeviceName);
                Assert.Equal("Lamp", groupDevice.DisplayName);

                Load(Path.Combine(dir, Scenes.FileName), Scenes.Load);
                var scene = Scenes.Current.Items.Single();
                Assert.Equal("{Binding Mqtt1.Temp}", scene.Triggers.Single().Binding);
                Assert.Equal("{Binding Http1.Power}", ((Data.X.DataAction)scene.Actions.Single()).Binding);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TryFindDeviceSearchesEverySourceAndReportsTheOwner()
        {
            var first = new MqttClient { Name = "Mqtt1" };
            var second = new HttpClient { Name = "Http1" };
            second.Devices.Add(new DeviceGroup { Name = "Downstairs" });
            Devices.Load(new Devices { Sources = new ObservableCollection<BaseDeviceSource> { null, first, second } });

            Assert.True(Devices.TryFindDevice("Downstairs", out var source, out var device));
            Assert.Same(second, source);
            Assert.IsType<DeviceGroup>(device);
            Assert.False(Devices.TryFindDevice("Attic", out source, out device));
            Assert.Null(source);
            Assert.Null(device);
        }

        [Fact]
        public void OldSceneConditionsAreReadAsTriggers()
        {
            var xml = "<Scenes><Scene Name=\"Night\"><Conditions><Condition Binding=\"{Binding Mqtt1.Temp}\" Value=\"18\" /></Conditions></Scene></Scenes>";
            Scenes.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)));

            Assert.Equal("18", Scenes.Current.Items.Single().Triggers.Single().Value);
        }

        [Fact]
        public void OldDeviceBrowserPageKeepsItsBackground()
        {
            var xml = "<Page xmlns=\"http://schemas.thealvemex.com/winfx/2015/xaml\"><DeviceBrowser><DeviceBrowser.Appearance><DeviceBrowserAppearance><DeviceBrowserAppearance.Background>"
                + "<ThemeColor Theme=\"Custom\" Custom=\"#FF102030\" /></DeviceBrowserAppearance.Background></DeviceBrowserAppearance></DeviceBrowser.Appearance></DeviceBrowser></Page>";
            var page = (Data.Legacy.AlveMexPage)new XmlSerializer(typeof(Data.Legacy.AlveMexPage)).Deserialize(new StringReader(xml));

            Assert.Equal("#FF102030", ((Data.Legacy.DeviceBrowser)page.Content).Appearance.Value?.Background.Value.Custom);
        }
    }
}
