/*
 * Maps surround-mode codes to display text: the value is trimmed, five known upper-case codes get
 * title-case names, and any other code is returned trimmed but otherwise unchanged. A null mode
 * throws at Trim.
 */
using System.Xml.XPath;
using AlveMex.Net.Http;
using AlveMex.Net.Upnp;
using AlveMex.Data;
using System;

namespace AlveMex.Communication
{    
    internal static class DMReceiverSurroundModes
    {
        #region Methods

        public static string GetModeText(string mode)
        {
            mode = mode.Trim();

            switch (mode)
            {
                case "STEREO": return "Stereo";

                case "DIRECT": return "Direct";

                case "PURE DIRECT": return "Pure Direct";

                case "MULTI CH STEREO": return "Multi Ch Stereo";

                case "VIRTUAL": return "Virtual";

                default: return mode;
            }
        }

        #endregion Methods
    }
}
