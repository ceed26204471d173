/*
 * Follows a UPnP RenderingControl service's LastChange events, keeping Master-channel mute and
 * volume, and sends SetMute and SetVolume for the Master channel. The event text is an XML
 * document whose InstanceID children carry val and channel attributes, parsed the same way as the
 * AVTransport events.
 */
using AlveMex.Net.Upnp;
using AlveMex.Net.Upnp.Data;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace AlveMex.Communication
{
    class RenderingControlService : UpnpServiceBase
    {
        public const string ID = "urn:upnp-org:serviceId:RenderingControl";

        public string Mute { get; set; }
        public string Volume { get; set; }

        public event EventHandler LastChangeProcessed;

        public RenderingControlService(Device device) : base(device, ID)
        {
        }

        /// <summary>
        /// Handles only LastChange; its text is parsed as its own XML document with the same reader
        /// settings.
        /// </summary>
        protected override void ProcessEventProperty(string serviceId, XmlReader xmlReader)
        {
            if (xmlReader.Name != "LastChange")
                return;

            string eventString = xmlReader.ReadElementContentAsString();

            // An event with only whitespace is ignored and raises nothing.
            if (eventString.Trim() == string.Empty)
                return;

            using (var eventStringReader = new StringReader(eventString))
            using (var eventReader = XmlReader.Create(eventStringReader, xmlReader.Settings))
            {
                if (eventReader.ReadToDescendant("Event"))
                {
                    string ns = eventReader.NamespaceURI;
                    
                    while (eventReader.ReadToDescendant("InstanceID"))
                    {
                        string instanceId = eventReader.GetAttribute("val");
                        // Reads the variable elements after InstanceID, stopping at the first node
                        // that is not an element.
                        while (eventReader.Read() && eventReader.NodeType == XmlNodeType.Element)
                        {
                            string variableName = eventReader.Name;
                            string value = eventReader.GetAttribute("val");
                            string channel = eventReader.GetAttribute("channel");
                            switch (variableName)
                            {
                                case "Mute":
                                    // Values for other channels are skipped; continue moves on to
                                    // the next element.
                                    if (channel != "Master")
                                        continue;

                                    Mute = value;
                                    break;
                                case "Volume":
                                    if (channel != "Master")
                                        continue;

                                    Volume = value;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // Raised once per event document, after Mute and Volume are applied.
                    LastChangeProcessed?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Mute is left as it is here; an event or a caller setting the property changes it.
        /// </summary>
        internal async Task SetMute(string value, CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 },
                { "Channel", "Master" },
                { "DesiredMute", value }
            };

            await InvokeActionProtected("SetMute", args, cancellationToken);
        }

        /// <summary>
        /// Sent as given for the Master channel; Volume is left as it is until an event reports the
        /// new level.
        /// </summary>
        internal async Task SetVolume(string value, CancellationToken cancellationToken)
        {
            var args = new Dictionary<string, object>
            {
                { "InstanceID", 0 },
                { "Channel", "Master" },
                { "DesiredVolume", value }
            };

            await InvokeActionProtected("SetVolume", args, cancellationToken);
        }
    }
}
