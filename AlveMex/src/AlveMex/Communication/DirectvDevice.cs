/*
 * Holds the variables of one DIRECTV device and fills them from a JSON object describing what is
 * tuned. LoadJson walks every variable and picks the JSON field from its Attribute, so the list
 * must be populated before LoadJson is called.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    class DirectvDevice
    {
        public List<DirectvVariable> Variables { get; }
        public string DeviceId { get; }

        public DirectvDevice(string deviceId)
        {
            DeviceId = deviceId;
            Variables = new List<DirectvVariable>();
        }

        public void LoadJson(JContainer Tuned)
        {
            foreach (DirectvVariable var in Variables)
            {
                switch (var.Attribute)
                {
                    case "channel_number":
                        var.SetVariable((string)Tuned["major"]);
                        break;
                    case "channel_name":
                        var.SetVariable((string)Tuned["callsign"]);
                        break;
                    case "program_title":
                        var.SetVariable((string)Tuned["title"]);
                        break;
                    // Power is derived from the nested status code: 200 through 299 gives "on" and
                    // any other code gives "off", so 200 yields on and 404 yields off.
                    case "power":
                        int status = (int)Tuned["status"]["code"];
                        string power = 200 <= status && status <= 299 ? "on" : "off";
                        var.SetVariable(power);
                        break;
                    // Attributes starting with "$" are passed to EvaluateJsonPath against the
                    // tuned object. Any other attribute not listed above leaves its variable
                    // untouched.
                    default:
                        if (var.Attribute.StartsWith("$"))
                        {
                            string evaluated = Tuned.EvaluateJsonPath(var.Attribute);
                            var.SetVariable(evaluated);
                        }
                        break;
                }
            }
        }

    }

}
