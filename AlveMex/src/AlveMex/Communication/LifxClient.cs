/*
 * Talks to the LIFX cloud HTTP API and keeps local LifxLight and LifxGroup objects that mirror
 * remote state into their variables. FinishedLoadingAllVariables rebuilds those objects from the
 * variables. PrepareWorker polls once, then DoWork polls every 30 seconds through UpdateLights,
 * which fills in the lights and derives each group's state from one representative light. Writes
 * from the view go through SetVariableFromView to SetState, which sends a PUT, updates the local
 * object at once and stamps SetTimestamp so that polling leaves it alone for 10 seconds. Every
 * request goes through SendRequest, which adds the bearer token and clears it on token errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using LifxAttribute = AlveMex.Data.LifxAttribute;
using LifxCategory = AlveMex.Data.LifxCategory;

namespace AlveMex.Communication
{
	class LifxClient : BaseDeviceSource
	{
		/// <summary>
		/// Keyed by light id. The map is rebuilt only in FinishedLoadingAllVariables, so lights
		/// returned by the API that have no variable are ignored while polling.
		/// </summary>
		readonly Dictionary<string, LifxLight> Lights;
		/// <summary>
		/// Keyed by group id. A LifxGroup is passed where a LifxLight is expected, so group state
		/// uses the same fields as a light.
		/// </summary>
		readonly Dictionary<string, LifxGroup> Groups;

		protected HttpClient Http { get; }

		internal string AccessToken
		{
			get
			{
				return Data.AccessToken;
			}

			set
			{
				Data.AccessToken = value;
			}
		}

		protected override bool CanConnect
		{
			get
			{
				return NetworkInformation.IsInternetAvailable;
			}
		}

		public override int DelayBetweenConsecutiveWrites
		{
			get
			{
				return 1500;
			}
		}

		public new Data.LifxClient Data
		{
			get
			{
				return base.Data as Data.LifxClient;
			}
		}

		public LifxClient(Data.LifxClient data) : base(data, new LifxVariableGenerator())
		{
			Http = HttpClientManager.Get();
			Lights = new Dictionary<string, LifxLight>();
			Groups = new Dictionary<string, LifxGroup>();
		}

		public override bool CanMerge(BaseDeviceSource source)
		{
			return true;
		}

		/// <summary>
		/// This is true whenever the token is null or empty, including after SendRequest clears it
		/// on an invalid-token or bad-credentials error.
		/// </summary>
		public override bool RequiresAuthorization()
		{
			return string.IsNullOrEmpty(AccessToken);
		}

		public override bool UseOAuthEditorForNewDevices
		{
			get
			{
				return true;
			}
		}

		public override AuthorizationRequestedEventArgs CreateAuthorizationRequestedEventArgs()
		{
			return new EditDeviceRequestedEventArgs
			{
				Source = this,
				Editor = new LifxAuthenticationEditor(this),
				Title = Name
			};
		}

		internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
		{
			return new LifxVariable(data as Data.LifxVariable);
		}

		/// <summary>
		/// There is no connection step, because each request is a standalone HTTP call. CanConnect
		/// only checks that the internet is available.
		/// </summary>
		protected override Task Connect(CancellationToken cancellationToken)
		{
			return Task.FromResult(0);
		}

		protected override async Task PrepareWorker(CancellationToken cancellationToken)
		{
			// Resetting SetTimestamp to MinValue lets the first UpdateLights after a start
			// overwrite every object, because the 10-second check then always passes.
			foreach (var light in Lights.Values)
			{
				light.SetTimestamp = DateTime.MinValue;
			}

			foreach (var group in Groups.Values)
			{
				group.SetTimestamp = DateTime.MinValue;
			}

			await UpdateLights(cancellationToken);
		}

		protected override async Task DoWork(CancellationToken cancellationToken)
		{
			// Waits 30 seconds before each poll. If cancellation arrives during the delay, the
			// delay throws and the poll does not run.
			await Task.Delay(TimeSpan.FromSeconds(30), cancellationToken);

			await UpdateLights(cancellationToken);
		}

		public override void FinishedLoadingAllVariables()
		{
			base.FinishedLoadingAllVariables();

			// Existing objects are emptied and dropped, so the maps are rebuilt only from the
			// current Variables.
			foreach (var light in Lights.Values)
			{
				light.Variables.Clear();
			}

			foreach (var group in Groups.Values)
			{
				group.Variables.Clear();
			}

			Lights.Clear();
			Groups.Clear();

			// The foreach casts every variable to LifxVariable, so a variable of another type
			// throws InvalidCastException. Variables with a null Identifier are skipped. Variables
			// with the same id and category share one object; for example, a light's power and
			// brightness variables both land on Lights[id].
			foreach (LifxVariable variable in Variables)
			{
				string id = variable.Identifier;
				if (id != null)
				{
					LifxLight obj = null;
					
					switch (variable.Category)
					{
						case LifxCategory.light:
							if (!Lights.TryGetValue(id, out obj))
							{
								obj = new LifxLight(id);
								Lights.Add(id, obj);
							}
							break;
						// The group is stored in obj, which is typed LifxLight, so one object type
						// carries both. Scenes and other categories get no object.
						case LifxCategory.group:
							LifxGroup lightGroup = null;
							if (!Groups.TryGetValue(id, out lightGroup))
							{
								lightGroup = new LifxGroup(id);
								Groups.Add(id, lightGroup);
							}
							obj = lightGroup;
							break;
						default:
							obj = null;
							break;
					}

					if (obj != null)
					{
						obj.Variables.Add(variable);
					}
				}
			}
		}

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
			// The dictionary indexers below throw KeyNotFoundException for an identifier that
			// FinishedLoadingAllVariables did not register.
			LifxVariable lifxVariable = (LifxVariable)variable;
			switch (lifxVariable.Category)
			{
				case LifxCategory.light:
					LifxLight light = Lights[lifxVariable.Identifier];
					// The selector "id:" targets one light, and "group_id:" targets every light in
					// a group.
					await SetState(light, "id:" + lifxVariable.Identifier, lifxVariable.Attribute, value, cancellationToken);
					// Groups are derived again, so a group whose representative is this light
					// shows the new value, unless the group itself was set within the last 10
					// seconds.
					UpdateGroups();
					break;
				case LifxCategory.group:
					LifxGroup group = Groups[lifxVariable.Identifier];
					await SetState(group, "group_id:" + lifxVariable.Identifier, lifxVariable.Attribute, value, cancellationToken);
					break;
				case LifxCategory.scene:
					// Scenes have no local object. Activation is a PUT with no body, and its
					// response is not checked.
					await ActivateScene(lifxVariable.Identifier, cancellationToken);
					break;
				default:
					throw new NotSupportedException();
			}
		}

		private async Task ActivateScene(string id, CancellationToken cancellationToken)
		{
			string uri = $"/v1/scenes/scene_id:{id}/activate";
			await SendRequest(HttpMethod.Put, uri, cancellationToken);
		}

		private async Task SetState(LifxLight device, string selector, LifxAttribute attribute, string value, CancellationToken cancellationToken)
		{
			switch (attribute)
			{
				case LifxAttribute.brightness:
					// double.Parse uses the current culture, while the JSON swaps a comma for a
					// dot. For example, with a comma-decimal culture "0,5" parses as 0.5, which is
					// above 0, and is sent as power on with brightness 0.5. A value of "0" sends
					// power off.
					if (double.Parse(value) > 0)
					{
						await SetState(selector, $"{{\"power\":\"on\",\"brightness\":{value.Replace(',', '.')}}}", cancellationToken);
					}
					else
					{
						await SetState(selector, $"{{\"power\":\"off\",\"brightness\":{value.Replace(',', '.')}}}", cancellationToken);
					}

					// The local object changes only after the PUT succeeds, because SetState
					// throws otherwise. SetTimestamp then keeps polls from overwriting these
					// values for 10 seconds.
					device.SetTimestamp = DateTime.Now;
					device.Brightness = value;
					device.UpdateVariables();

					// Member lights, matched by Group id, get the same value at once. Their
					// SetTimestamp is not set, so the next poll may overwrite them with the API's
					// reported state.
					if (device is LifxGroup)
					{
						foreach (LifxLight light in Lights.Values.Where(x => x.Group == device.Id))
						{
							light.Brightness = value;
							light.UpdateVariables();
						}
					}
					break;
				case LifxAttribute.color:
					// The value is sent unchanged as the color string. The color_temperature case
					// below wraps it instead, so 3500 becomes "kelvin:3500".
					await SetState(selector, $"{{\"color\":\"{value}\"}}", cancellationToken);

					device.SetTimestamp = DateTime.Now;
					device.Color = value;
					device.UpdateVariables();

					if (device is LifxGroup)
					{
						foreach (LifxLight light in Lights.Values.Where(x => x.Group == device.Id))
						{
							light.Color = value;
							light.UpdateVariables();
						}
					}
					break;
				case LifxAttribute.color_temperature:
					await SetState(selector, $"{{\"color\":\"kelvin:{value}\"}}", cancellationToken);

					device.SetTimestamp = DateTime.Now;
					device.ColorTemperature = value;
					device.UpdateVariables();

					if (device is LifxGroup)
					{
						foreach (LifxLight light in Lights.Values.Where(x => x.Group == device.Id))
						{
							light.ColorTemperature = value;
							light.UpdateVariables();
						}
					}
					break;
				case LifxAttribute.power:
					await SetState(selector, $"{{\"power\":\"{value}\"}}", cancellationToken);

					device.SetTimestamp = DateTime.Now;
					device.Power = value;
					device.UpdateVariables();

					if (device is LifxGroup)
					{
						foreach (LifxLight light in Lights.Values.Where(x => x.Group == device.Id))
						{
							light.Power = value;
							light.UpdateVariables();
						}
					}
					break;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Returns when any entry in results reports status "ok", even if others fail. Otherwise
		/// the first result's status becomes the exception message. A missing results array or an
		/// empty status throws a bare Exception.
		/// </summary>
		private async Task<JToken> SetState(string selector, string putContent, CancellationToken cancellationToken)
		{
			JToken response = await SendRequest(HttpMethod.Put, $"/v1/lights/{selector}/state", putContent, cancellationToken);
			if (response["results"] != null)
			{
				JArray results = (JArray)response["results"];
				foreach (JToken result in results)
				{
					if ((string)result["status"] == "ok")
					{
						return response;
					}
				}

				string errorMessage = (string)results.FirstOrDefault()?["status"];
				if (!string.IsNullOrEmpty(errorMessage))
				{
					throw new Exception(errorMessage);
				}
			}

			throw new Exception();
		}

		private Task<JToken> SendRequest(HttpMethod httpMethod, string uri, CancellationToken cancellationToken)
		{
			return SendRequest(httpMethod, uri, null, cancellationToken);
		}

		private async Task<JToken> SendRequest(HttpMethod httpMethod, string uri, string content, CancellationToken cancellationToken)
		{
			// uri is a path that starts with a slash and is appended to the API host.
			using (var request = new HttpRequestMessage(httpMethod, $"https://api.lifx.com{uri}"))
			{
				request.Headers.Add("Authorization", $"Bearer {AccessToken}");

				if (content != null)
				{
					request.Content = new StringContent(content, Encoding.UTF8, "application/json");
				}

				using (var response = await Http.SendAsync(request, cancellationToken))
				{
					JToken result;
					// The body is parsed before the status check, so an API "error" field is
					// thrown in place of the generic HTTP status exception.
					if (JTokenExtensions.TryParse(await response.Content.ReadAsStringAsync(), out result))
					{
						if (result is JObject jObject)
						{
							string error = (string)jObject["error"];
							if (!string.IsNullOrEmpty(error))
							{
								string lower = error.ToLower();
								// The match ignores case via ToLower. Clearing the token makes
								// RequiresAuthorization report true.
								if (lower == "invalid token" || lower == "bad credentials")
								{
									AccessToken = string.Empty;
								}
								throw new Exception(error);
							}
						}
					}
							
					// A body that is not JSON leaves result null. On a success status that null is
					// returned, and the as-casts in callers such as GetLights then yield null.
					response.EnsureSuccessStatusCode();

					return result;
				}
			}
		}

		private async Task UpdateLights(CancellationToken cancellationToken)
		{
			JArray lights = await GetLights(cancellationToken);

			foreach (JToken light in lights)
			{
				string id = (string)light["id"];
				// API lights with no local object are skipped. The 10-second check keeps a value
				// just written by SetState from being replaced by a poll within 10 seconds of the
				// write.
				if (Lights.TryGetValue(id, out LifxLight obj))
				{
					if (DateTime.Now.Subtract(obj.SetTimestamp).TotalSeconds >= 10)
					{
						obj.Name = (string)light["label"];
						// Connected holds the lowercased text of the JSON boolean, which is why
						// GetDefaultLightForGroup compares it with "true".
						obj.Connected = light["connected"].ToString().ToLower();
						obj.Power = (string)light["power"];
						// Brightness is rounded to two decimals and formatted in the current
						// culture. For example, 0.4567 becomes "0.46", or "0,46" under a comma
						// culture.
						obj.Brightness = Math.Round((double)light["brightness"], 2).ToString();
						obj.HasColor = (bool?)light.SelectToken("$.product.capabilities.has_color") == true;
						obj.HasColorTemperature = (bool?)light.SelectToken("$.product.capabilities.has_variable_color_temp") == true;

						if (light["color"] != null)
						{
							JObject lightColor = (JObject)light["color"];

							var hue = lightColor["hue"];
							var saturation = lightColor["saturation"];
							var kelvin = lightColor["kelvin"];

							if (hue != null && saturation != null)
							{
								// The API gives hue in degrees, and dividing by 360 maps it to the
								// 0–1 range, so hue 180 becomes 0.5. Value is fixed at 1, so
								// brightness does not affect the hex color.
								obj.Color = ColorConverter.HsvToHex((double)hue / 360, (double)saturation, 1);
							}

							if (kelvin != null)
							{
								obj.ColorTemperature = (string)kelvin;
							}
						}

						if (light["group"] != null)
						{
							JObject lightGroup = (JObject)light["group"];

							obj.Group = (string)lightGroup["id"];
							obj.GroupName = (string)lightGroup["name"];
						}

						obj.UpdateVariables();
					}
				}
			}

			// Groups are derived after all lights are refreshed, so they use this poll's values.
			UpdateGroups();
		}

		private void UpdateGroups()
		{
			foreach (LifxGroup group in Groups.Values)
			{
				if (DateTime.Now.Subtract(group.SetTimestamp).TotalSeconds >= 10)
				{
					LifxLight defaultLight = GetDefaultLightForGroup(group.Id);

					// A group with no member lights keeps its previous state.
					if (defaultLight != null)
					{
						group.Brightness = defaultLight.Brightness;
						group.Color = defaultLight.Color;
						group.ColorTemperature = defaultLight.ColorTemperature;
						group.Power = defaultLight.Power;
						group.Connected = defaultLight.Connected;
						group.HasColor = defaultLight.HasColor;
						group.HasColorTemperature = defaultLight.HasColorTemperature;
						group.UpdateVariables();
					}
				}
			}
		}

		private LifxLight GetDefaultLightForGroup(string groupId)
		{
			LifxLight result = null;
			// Picks one member light to represent the group. Among connected lights it takes the
			// first with both color and color temperature, then color only, then color temperature
			// only, then any. If no member is connected, it takes the first member. "First"
			// follows the dictionary's enumeration order.
			IEnumerable<LifxLight> grouplights = Lights.Values.Where(x => x.Group == groupId);
			var connectedLights = grouplights.Where(x => x.Connected == "true");
			if (connectedLights.Any())
			{
				result = connectedLights.Where(x => x.HasColor && x.HasColorTemperature).FirstOrDefault();
				if (result == null)
				{
					result = connectedLights.Where(x => x.HasColor).FirstOrDefault();
					if (result == null)
					{
						result = connectedLights.Where(x => x.HasColorTemperature).FirstOrDefault();
						if (result == null)
						{
							result = connectedLights.FirstOrDefault();
						}
					}
				}
			}
			else
			{
				result = grouplights.FirstOrDefault();
			}

			return result;
		}

		public async Task<JArray> GetLights(CancellationToken cancellationToken)
		{
			// Returns null when the response is not a JSON array. Callers' foreach loops then
			// throw.
			return await SendRequest(HttpMethod.Get, "/v1/lights/all", cancellationToken) as JArray;
		}

		/// <summary>
		/// Builds device definitions from the live API. It creates one switchable, dimmable light
		/// per API light, one group per distinct group id listing its member light ids, and one
		/// scene per scene uuid. A group gets color or color-temperature capability if any member
		/// has it. The list holds lights first, then groups, then scenes.
		/// </summary>
		internal override async Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
		{
			List<Data.Device> autoGenGroups = new List<Data.Device>();

			Dictionary<string, GroupBuilder> groups = new Dictionary<string, GroupBuilder>();

			JArray lights = await GetLights(cancellationToken);
			foreach (JToken light in lights)
			{
				var deviceAutoGenGroup = new DeviceBuilder((string)light["id"])
				{
					Name = (string)light["label"],
					SwitchType = SwitchType.Light,
					IsSwitch = true,
					IsSwitchLevel = true,
					IsColorControl = (bool?)light.SelectToken("$.product.capabilities.has_color") == true,
					IsColorTemperature = (bool?)light.SelectToken("$.product.capabilities.has_variable_color_temp") == true,
				};

				if (light["group"] != null)
				{
					JObject lightGroup = (JObject)light["group"];

					string groupId = (string)lightGroup["id"];
					string groupName = (string)lightGroup["name"];

					// The first light seen for a group supplies the group's name. Later lights
					// only add membership and capabilities.
					if (!groups.ContainsKey(groupId))
					{
						var groupAutoGenGroup = new GroupBuilder(groupId)
						{
							MembersNew = new List<string>(),
							Name = groupName,
							SwitchType = SwitchType.Light,
							IsSwitch = true,
							IsSwitchLevel = true
						};
						groups.Add(groupId, groupAutoGenGroup);
					}

					if (deviceAutoGenGroup.IsColorControl)
					{
						groups[groupId].IsColorControl = true;
					}

					if (deviceAutoGenGroup.IsColorTemperature)
					{
						groups[groupId].IsColorTemperature = true;
					}

					groups[groupId].MembersNew.Add(deviceAutoGenGroup.Id);
				}

				autoGenGroups.Add(deviceAutoGenGroup.Build());
			}

			foreach (GroupBuilder group in groups.Values)
			{
				autoGenGroups.Add(group.Build());
			}

			// Scenes are fetched in a second request, after all lights are processed. A response
			// that is not an array gives null here.
			JArray scenes = await SendRequest(HttpMethod.Get, "/v1/scenes", cancellationToken) as JArray;
			foreach (JToken scene in scenes)
			{
				var sceneAutoGenGroup = new SceneBuilder((string)scene["uuid"])
				{
					Name = (string)scene["name"],
				};
				autoGenGroups.Add(sceneAutoGenGroup.Build());
			}

			return autoGenGroups;
		}
	}
}
