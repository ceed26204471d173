/*
 * Holds the unit strings and clock offset loaded from Home Assistant's configuration data. Load
 * copies the units and derives a wind-speed unit from the length unit, then sets Loaded only after
 * all fields are assigned. UpdateClockOffset is independent of Load.
 */
namespace AlveMex.Communication
{
    using System;
    using Newtonsoft.Json.Linq;

    internal class HAUnitSystem
    {
        public Boolean Loaded { get; private set; }
        public String Length { get; private set; }
        public String Mass { get; private set; }
        public String Pressure { get; private set; }
        public String Temperature { get; private set; }
        public String Volume { get; private set; }
        public String WindSpeed { get; private set; }
        public Double ClockOffset { get; private set; }

        public void Load(JObject data)
        {
            Length = (String)data["length"];
            Mass = (String)data["mass"];
            Pressure = (String)data["pressure"];
            // The degree sign is stripped, so "°C" is stored as "C".
            Temperature = ((String)data["temperature"])?.Replace("°", "");
            Volume = (String)data["volume"];

            // "mi" gives "mph". Any other length unit is suffixed with "/h", so "km" gives "km/h".
            if (this.Length == "mi")
            {
                this.WindSpeed = "mph";
            }
            else
            {
                this.WindSpeed = this.Length + "/h";
            }

            this.Loaded = true;
        }

        public void UpdateClockOffset(DateTime timeFired)
        {
            // Seconds by which timeFired is ahead of the local clock. It is negative when the
            // local clock is ahead.
            this.ClockOffset = timeFired.Subtract(DateTime.Now).TotalSeconds;
        }
    }
}
