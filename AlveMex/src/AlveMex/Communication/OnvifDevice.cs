/*
 * Holds the state of one media profile: whether a snapshot and a stream are wanted, the URIs the
 * camera reported for them, and the variables bound to the profile. UpdateVariables writes those
 * URIs into the variables after putting in the host of the address the source connected to.
 */
using System.Collections.Generic;

namespace AlveMex.Communication
{
    internal class OnvifDevice
    {
        public bool IsImageSnapshot { get; set; }
        public bool IsVideoStream { get; set; }
        public string ProfileToken { get; set; }
        public string SnapshotUri { get; set; }
        public string StreamUri { get; set; }
        public List<OnvifVariable> Variables { get; }

        public OnvifDevice(string profileToken)
        {
            ProfileToken = profileToken;
            Variables = new List<OnvifVariable>();
        }

        public void UpdateVariables(System.Uri serviceUri, int rtspPort)
        {
            foreach (OnvifVariable variable in Variables)
            {
                switch (variable.Attribute)
                {
                    case "Snapshot":
                        if (!string.IsNullOrEmpty(SnapshotUri))
                        {
                            // A snapshot URI keeps its path and query but takes both the host and
                            // the port of the service address, so an address the camera reports
                            // for itself is replaced by the one the source logged in through.
                            var builder = new System.UriBuilder(SnapshotUri) { Host = serviceUri.Host, Port = serviceUri.Port };
                            variable.SetVariable(builder.Uri.AbsoluteUri);
                        }
                        else
                        {
                            variable.ResetVariable();
                        }
                        break;

                    case "Stream":
                        if (!string.IsNullOrEmpty(StreamUri))
                        {
                            // A stream URI keeps its own port unless rtspPort is positive, as
                            // after an external connect. A missing URI resets the variable instead
                            // of setting it.
                            var uriBuilder = new System.UriBuilder(StreamUri) { Host = serviceUri.Host };
                            if (rtspPort > 0)
                            {
                                uriBuilder.Port = rtspPort;
                            }

                            variable.SetVariable(uriBuilder.Uri.AbsoluteUri);
                        }
                        else
                        {
                            variable.ResetVariable();
                        }
                        break;
                }
            }
        }
    }
}
