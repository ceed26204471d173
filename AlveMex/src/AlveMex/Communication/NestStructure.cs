/*
 * Keeps a structure's device id list and its away flag as the text "away", "home" or "unknown",
 * and pushes the flag to its variables. Setting the away attribute sends away, a Unix-seconds
 * timestamp and away_setter through Client.PutData. The local state and variables change only
 * after that call completes.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NestClientAttribute = AlveMex.Data.NestClientAttribute;

namespace AlveMex.Communication
{
    /// <summary>
    /// Represents a structure in the API.
    /// </summary>
    class NestStructure : NestDevice
    {
        /// <summary>
        /// The Unix epoch in UTC, used to build the away timestamp.
        /// </summary>
        static readonly DateTime Jan1St1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public string Away { get; private set; }
        public string[] Devices { get; private set; }

        public NestStructure(NestClient client, string deviceId) : base(client, deviceId)
        {
        }

        public override void LoadObjectData(string objectKey, JObject objectData)
        {
            // Devices is null when "devices" is missing or not an array. NestSensor handles that
            // through its null-conditional access.
            Devices = (objectData["devices"] as JArray)?.Select(x => (string)x).ToArray();
            bool? away = (bool?)objectData["away"];
            Away = away.HasValue ? (away.Value ? "away" : "home") : "unknown";
        }

        public override async Task SetAttribute(NestClientAttribute attribute, string value, CancellationToken cancellationToken)
        {
            if (attribute == NestClientAttribute.away)
            {
                // Milliseconds since the epoch are truncated to a long, then integer-divided, e.g.
                // 1,700,000,000,999 ms gives 1,700,000,000 s.
                var tsNow = ((long)(DateTime.UtcNow - Jan1St1970).TotalMilliseconds) / 1000;

                bool setaway;
                // Only the exact lower-case "home" and "away" are accepted. "unknown" or any other
                // text throws before anything is sent.
                switch (value)
                {
                    case "home":
                        setaway = false;
                        break;
                    case "away":
                        setaway = true;
                        break;
                    default:
                        throw new Exception("'" + value + "' is not a valid value for 'away'");
                }

                var data = new JObject();
                data.Add("away", setaway);
                data.Add("away_timestamp", tsNow);
                data.Add("away_setter", 0);

                await Client.PutData(Id, data, cancellationToken);

                // If PutData throws or is cancelled, this line is not reached, so Away keeps its
                // earlier value.
                Away = value;
            }
            else
            {
                throw new NotSupportedException();
            }

            // This runs only after a successful write, so variables show the new away state
            // without waiting for fresh data.
            UpdateVariables();
        }

        public override void UpdateVariables()
        {
            foreach (var variable in Variables)
            {
                switch (variable.Attribute)
                {
                    case NestClientAttribute.away:
                        variable.SetVariable(Away);
                        break;
                }
            }
        }
    }
}
