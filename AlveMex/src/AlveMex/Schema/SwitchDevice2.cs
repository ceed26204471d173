/*
 * Keeps one switch value for a device entity in step across three paths: incoming JSON fills it,
 * topic updates overwrite it, and Refresh copies it to each item whose topic is "switch".
 * ProcessJson, UpdateValue and Refresh call the base first. BuildJson turns a value back into JSON
 * for that topic.
 */
using AlveMex.Data;
using Newtonsoft.Json.Linq;
using System;
namespace AlveMex.Schema
{
    internal sealed class SwitchDevice2 : UpnpEntity
    {
        /// <summary>
        /// Static, so every instance shares this single entry.
        /// </summary>
        static Device[] DeviceNames = new Device[]
{
            new Device(typeof(SwitchDevice2), "switch", ""),
        };
        string Switch;

        public SwitchDevice2(string id, string state, DeviceContext c) : base(id, state, c)
        { }

        internal override System.Collections.Generic.IEnumerable<Device> GetDeviceNames()
        {
            return DeviceNames;
        }
        internal override Newtonsoft.Json.Linq.JObject BuildJson(string id, int number, string topic, string Switch)
        {
            switch(topic)
            {
                case "switch": return new JObject() { { "switch", Switch } };
                // Any topic but "switch" throws.
                default: throw new NotSupportedException();
            }
        }
        internal override void ProcessJson(JObject json)
        {
            base.ProcessJson(json);

            JToken unused;
            // A missing key leaves Switch as it was, null before any input.
            if (json.TryGetValue("switch", out unused))
            {
                Switch = (string)unused;
            }
        }
        internal override void UpdateValue(string id, int number, string topic, string Switch)
        {
            base.UpdateValue(id, number, topic, Switch);

            switch(topic)
            {
                // The parameter hides the field, so "this." is needed; other topics change nothing
                // here.
                case "switch": this.Switch = Switch; break;
            }
        }
        internal override void Refresh()
        {
            base.Refresh();
            foreach (DeviceProperty2 item in GetItems())
            {
                switch(item.GetTopic())
                {
                    // Items with other topics keep their value.
                    case "switch": item.SetValue(Switch); break;
                }
            }
        }
    }
}
