using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// One controller device and the variables configured on it. Each variable reads the field of
    /// the device's sdata entry named by its display variable ("status", "level", "temperature" ...);
    /// child devices (thermostat setpoints, fan modes) add their fields to the parent's.
    /// </summary>
    internal class VeraDevice
    {
        /// <summary>
        /// How long a value written from a view is kept before the controller's report may
        /// overwrite it again.
        /// </summary>
        static readonly TimeSpan ChangeHoldTime = TimeSpan.FromSeconds(10);

        public VeraController Owner { get; }
        public string Id { get; }
        public List<VeraControllerVariable> Variables { get; } = new List<VeraControllerVariable>();

        public bool IsRgbDevice { get; set; }
        public bool IsChangePending { get; set; }
        public DateTime ChangeTimeStamp { get; set; }

        /// <summary>
        /// Category 5 in sdata; a heater (subcategory 2) has one setpoint service only.
        /// </summary>
        public bool IsThermostat { get; private set; }
        public bool IsHeater { get; private set; }

        public VeraDevice(VeraController owner, string id)
        {
            Owner = owner;
            Id = id;
        }

        public virtual void LoadJson(JObject json)
        {
            int category = (int?)json["category"] ?? 0;
            int subcategory = (int?)json["subcategory"] ?? 0;
            IsThermostat = category == 5;
            IsHeater = category == 5 && subcategory == 2;

            UpdateVariables(json);
        }

        public virtual void LoadChildJson(JObject json)
        {
            UpdateVariables(json);
        }

        void UpdateVariables(JObject json)
        {
            // While a written value is pending, the controller still reports the old state.
            if (IsChangePending)
            {
                if (DateTime.Now.Subtract(ChangeTimeStamp) < ChangeHoldTime)
                    return;
                IsChangePending = false;
            }

            foreach (VeraControllerVariable variable in Variables)
            {
                if (string.IsNullOrEmpty(variable.Attribute))
                    continue;

                JToken value = json[variable.Attribute];
                if (value != null && value.Type != JTokenType.Object && value.Type != JTokenType.Array)
                {
                    variable.SetVariable((string)value);
                }
            }
        }
    }
}
