/*
 * Follows a Belkin basic event service, keeping the binary state and brightness from its events
 * and sending SetBinaryState actions. Binary state values may carry several fields separated by
 * '|', of which only the first is kept, and a reported 8 is stored as 1.
 */
using AlveMex.Net.Upnp;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace AlveMex.Communication
{
    class BelkinBasicEventService : UpnpServiceBase
    {
        public const string ID = "urn:Belkin:serviceId:basicevent1";

        public string BinaryState { get; private set; }
        public string Brightness { get; private set; }

        public BelkinBasicEventService(Net.Upnp.Data.Device device) : base(device, ID)
        {
        }

        protected override void ProcessEventProperty(string serviceId, XmlReader reader)
        {
            // The element text is read before matching, so each property is consumed whether
            // handled or not; names are compared in lower case.
            string name = reader.Name.ToLower();
            string value = reader.ReadElementContentAsString();
            switch (name)
            {
                case "binarystate":
                    // Longer values are split on '|' and the first field kept, so "1|..." gives
                    // "1"; a single character is used as is.
                    if (value != null && value.Length > 1)
                    {
                        UpdateBinaryState(value.Split('|')[0]);
                        return;
                    }
                    UpdateBinaryState(value);
                    return;
                case "brightness":
                    Brightness = value;
                    return;
                case "insightparams":
                    // Takes the state from the first field of insightparams; values of one
                    // character or less are ignored.
                    if (value != null && value.Length > 1)
                    {
                        UpdateBinaryState(value.Split('|')[0]);
                    }
                    return;
            }
        }

        private void UpdateBinaryState(string value)
        {
            if (value == "8")
            {
                BinaryState = "1";
            }
            else
            {
                BinaryState = value;
            }
        }

        public async Task SetBinaryState(string value, CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "BinaryState", value }
            };
            await InvokeActionProtected("SetBinaryState", args, cancellationToken);
        }

        public async Task SetBrightness(string value, CancellationToken cancellationToken)
        {
            // Turns the device off for brightness "0" and on otherwise, adding BinaryState only
            // when the known state differs.
            var args = new Dictionary<string, object>();
            if (value == "0")
            {
                if (BinaryState != "0")
                {
                    args.Add("BinaryState", "0");
                }
            }
            else if (BinaryState != "1")
            {
                args.Add("BinaryState", "1");
            }

            // A non-numeric value throws here, before the request is sent.
            args.Add("brightness", Int32.Parse(value));

            await InvokeActionProtected("SetBinaryState", args, cancellationToken);
        }
    }
}
