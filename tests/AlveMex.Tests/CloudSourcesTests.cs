using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlveMex.App.Pages;
using AlveMex.Communication;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using Data = AlveMex.Data;

namespace AlveMex.Tests
{
    /// <summary>
    /// The cloud sources: each kind of a project runs as its runtime source and asks for its
    /// sign-in at the start; the answers of the services are read into the app's values and
    /// device objects. No test reaches a vendor host.
    /// </summary>
    public class CloudSourcesTests
    {
        [Fact]
        public async Task EveryCloudKindRunsAndAsksForItsSignInAtTheStart()
        {
            // Tuya and eWeLink hold their credentials and have none here, so nothing connects.
            var sources = new Data.BaseDeviceSource[]
            {
                new Data.AugustHomeClient(), new Data.EcobeeThermostat(), new Data.HoneywellTccClient(), new Data.HoneywellTccIntl(),
                new Data.HoneywellTccThermostat(), new Data.LyricThermostat(), new Data.InsteonHub(), new Data.NestClient(), new Data.NexiaClient(),
                new Data.SmartThingsClient(), new Data.SmartThingsHub(), new Data.SpotifyMusic(), new Data.TuyaClient(), new Data.InfinityTouchClient(),
                new Data.EvolutionConnexClient(), new Data.WinkHub(), new Data.Ewelink(),
            };
            foreach (var source in sources)
                source.Name = source.GetType().Name + Guid.NewGuid().ToString("N");
            await using var run = AppRun.CreateProject(sources);
            var started = run.StartAsync();

            // The first sign-in is August's: the entries of its sign-in object are shown.
            Page page = null;
            Assert.True(await AppRun.Until(() => (page = AlveMex.App.App.Current?.DetailPage?.CurrentPage) is ObjectEditorPage), "sign-in page" + run.Screen);
            var labels = ((StackLayout)((ScrollView)((ContentPage)page).Content).Content).Children.OfType<Xamarin.Forms.Extended.ExtendedLabel>();
            Assert.Contains(labels, x => x.Text == "Phone Number" && x.IsVisible);
            Assert.Equal(sources.Select(x => x.GetType().Name), run.CommService.GetSources().Where(x => !(x is InternalSource)).Select(x => x.GetType().Name));

            // Each sign-in left unanswered moves on to the next source's.
            var asked = new List<string>();
            while (!started.IsCompleted)
            {
                if (await AppRun.Until(() => AlveMex.App.App.Current.DetailPage.CurrentPage is ObjectEditorPage or CredentialsPage or OAuthPage, 2000))
                {
                    run.OnMainLoop(() => asked.Add(AlveMex.App.App.Current.DetailPage.CurrentPage.GetType().Name));
                    run.OnMainLoop(async () => await AlveMex.App.App.Current.Manager.PopPage());
                    await Task.Delay(100);
                }
            }
            await started;
            Assert.Equal(15, asked.Count);
        }

        [Fact]
        public void ThermostatAnswersAreReadIntoTheAppsValues()
        {
            // ecobee: tenths of a degree, equipment, a running hold, a remote sensor's reading.
            var thermostat = JObject.Parse("{'identifier':'t1','runtime':{'actualTemperature':715,'desiredHeat':680},'equipmentStatus':'heatPump,fan'," +
                "'events':[{'type':'hold','running':true,'endDate':'2024-01-02','endTime':'06:00:00','holdClimateRef':'away'}]," +
                "'remoteSensors':[{'id':'rs:100','type':'ecobee3_remote_sensor','capability':[{'type':'temperature','value':'702'},{'type':'occupancy','value':'true'}]}]}");
            Assert.Equal("71.5", (string)EcobeeThermostat.ReadValue(thermostat, null, "temperature"));
            Assert.Equal("68", (string)EcobeeThermostat.ReadValue(thermostat, null, "heating_setpoint"));
            Assert.Equal("Heating", (string)EcobeeThermostat.ReadValue(thermostat, null, "operating_state"));
            Assert.Equal("HoldUntil", (string)EcobeeThermostat.ReadValue(thermostat, null, "hold_state"));
            Assert.Equal("away", (string)EcobeeThermostat.ReadValue(thermostat, null, "hold_activity"));
            Assert.Equal("70.2", (string)EcobeeThermostat.ReadValue(thermostat, "rs:100", "temperature"));
            Assert.Equal("true", (string)EcobeeThermostat.ReadValue(thermostat, "rs:100", "occupancy"));

            // Carrier: the mode set in the configuration, a zone's value and its hold.
            var status = JObject.Parse("{'mode':'heat','zones':[{'id':'1','rt':'70','hold':'on','otmr':''},{'id':'2','hold':'on','otmr':'22:00'},{'id':'3','hold':'off'}]}");
            var config = JObject.Parse("{'mode':'auto','zones':[{'id':'1','activities':[{'id':'home'},{'id':'away'}]}]}");
            Assert.Equal("auto", (string)CarrierClient.ReadAttribute(status, config, Data.CarrierCategory.system, "S1", "mode"));
            Assert.Equal("heat", (string)CarrierClient.ReadAttribute(status, config, Data.CarrierCategory.system, "S1", "modeStatus"));
            Assert.Equal("70", (string)CarrierClient.ReadAttribute(status, config, Data.CarrierCategory.zone, "1", "rt"));
            Assert.Equal(new[] { "PermanentHold", "HoldUntil", "NoHold" }, new[] { "1", "2", "3" }.Select(x => (string)CarrierClient.ReadAttribute(status, config, Data.CarrierCategory.zone, x, "hold.state")));
            Assert.Equal(new[] { "home", "away" }, ((JArray)CarrierClient.ReadAttribute(status, config, Data.CarrierCategory.zone, "1", "hold.activities")).Select(x => (string)x));

            // Total Connect Comfort and Honeywell Home: nested values, booleans as the app writes them, away from the geofence.
            var device = JObject.Parse("{'deviceID':'d1','thermostat':{'indoorTemperature':70.5,'changeableValues':{'mode':'Heat','heatSetpoint':{'value':68,'status':'Temporary'}}},'fan':{'changeableValues':{'mode':'Circulate'}}}");
            Assert.Equal("70.5", HoneywellTccClient.ReadAttribute(device, "indoor_temperature"));
            Assert.Equal("Temporary", HoneywellTccClient.ReadAttribute(device, "setpoint_state"));
            Assert.Equal("Circulate", HoneywellTccClient.ReadAttribute(device, "fan_mode"));
            var lyric = JObject.Parse("{'changeableValues':{'autoChangeoverActive':true,'heatSetpoint':68.5}}");
            var location = JObject.Parse("{'geoFences':[{'geoOccupancy':{'withinFence':0}}]}");
            Assert.Equal("true", LyricThermostat.ReadAttribute(location, lyric, Data.LyricThermostatAttribute.auto_changeover));
            Assert.Equal("68.5", LyricThermostat.ReadAttribute(location, lyric, Data.LyricThermostatAttribute.heat_setpoint));
            Assert.Equal("true", LyricThermostat.ReadAttribute(location, lyric, Data.LyricThermostatAttribute.away));
        }

        [Fact]
        public void ListingsBecomeDeviceObjectsWithTheCapabilitiesTheyReport()
        {
            var bulb = WinkHub.CreateDeviceObject(JObject.Parse("{'object_type':'light_bulb','object_id':'7','name':'Lamp','last_reading':{'powered':true,'brightness':0.5}}"));
            Assert.Equal("light_bulb:7", bulb.Id);
            Assert.Equal(new[] { "Switch", "SwitchLevel" }, bulb.GetCapabilitiesArray().Where(x => x.StartsWith("Switch")).OrderBy(x => x));
            var door = WinkHub.CreateDeviceObject(JObject.Parse("{'object_type':'garage_door','object_id':'8','name':'Garage','last_reading':{'position':1}}"));
            Assert.Contains("DoorControl", door.GetCapabilitiesArray());
            Assert.DoesNotContain("WindowShade", door.GetCapabilitiesArray());

            var hub = JObject.Parse("{'deviceId':'d1','label':'Hall','components':[]}");
            var main = SmartThingsHub.CreateDeviceObject(hub, JObject.Parse("{'id':'main','capabilities':[{'id':'switch'},{'id':'thermostatMode'}]}"));
            var second = SmartThingsHub.CreateDeviceObject(hub, JObject.Parse("{'id':'outlet2','capabilities':[{'id':'switch'}]}"));
            Assert.Equal(("d1:main", "Hall"), (main.Id, main.DisplayName));
            Assert.Contains("ThermostatMode", main.GetCapabilitiesArray());
            Assert.Equal(("d1:outlet2", "Hall outlet2"), (second.Id, second.DisplayName));
        }

        [Fact]
        public async Task AKasaDeviceIdNamesAnOutletOnlyWithANumberAfterItsColon()
        {
            var data = new Data.KasaClient { Name = "Kasa" };
            data.Devices.Add(new Data.Device { Id = "8006F1:01", Name = "Outlet", Capabilities = "SwitchLevel" });
            data.Devices.Add(new Data.Device { Id = "8006F1:ab", Name = "Plug", Capabilities = "SwitchLevel" });
            await using var run = AppRun.CreateProject(data);
            await run.StartAsync();
            var outlet = Assert.IsType<KasaVariable>(run.CommService.GetVariable("Outlet.Level.Value"));
            Assert.Equal(("8006F1", 1), (outlet.GetIdentifier(), outlet.GetChildIndex()));
            // No outlet: the whole device.
            var plug = Assert.IsType<KasaVariable>(run.CommService.GetVariable("Plug.Level.Value"));
            Assert.Equal(("8006F1:ab", -1), (plug.GetIdentifier(), plug.GetChildIndex()));
        }

        [Fact]
        public void DeviceAnswersAreReadIntoTheAppsValues()
        {
            var lockState = JObject.Parse("{'battery':0.874,'LockStatus':{'status':'locked','doorState':'closed'}}");
            Assert.Equal("87", AugustHomeClient.ReadAttribute(lockState, Data.AugustHomeAttribute.battery));
            Assert.Equal("closed", AugustHomeClient.ReadAttribute(lockState, Data.AugustHomeAttribute.door_state));

            var tuya = JObject.Parse("{'data':{'state':'true','brightness':255,'temperature':215}}");
            Assert.Equal("true", TuyaClient.ReadAttribute(tuya, "state", 1));
            Assert.Equal("100", TuyaClient.ReadAttribute(tuya, "brightness", 1));
            Assert.Equal("21.5", TuyaClient.ReadAttribute(tuya, "temperature", 10));
            Assert.Equal(Data.TuyaRegion.EU, TuyaClient.GetRegion("EUabc"));
            Assert.Null(TuyaClient.GetRegion("x"));

            // Nexia: a zone is found in its device, a value by its path or by the feature of that name.
            var house = JObject.Parse("{'_links':{'child':[{'href':'https://h/houses/1/devices','data':{'items':[{'id':10,'zones':[{'id':83,'temperature':71,'setpoints':{'heat':68}," +
                "'features':[{'name':'thermostat_fan_mode','value':'auto'}]}]}]}},{'href':'https://h/houses/1/automations','data':{'items':[{'id':5,'name':'Leave'}]}}]}}");
            var zone = NexiaClient.FindItem(house, "zones", "83");
            Assert.Equal("68", NexiaClient.ReadValue(zone, "setpoints.heat"));
            Assert.Equal("auto", NexiaClient.ReadValue(zone, "thermostat_fan_mode"));
            Assert.Equal("Leave", (string)NexiaClient.FindItem(house, "automations", "5")["name"]);
        }
    }
}
