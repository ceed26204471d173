using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// A music-service account stored on the player, as listed by its /status/accounts page:
    /// &lt;Account Type="..." SerialNum="..." Deleted="1"&gt;&lt;UN/&gt;&lt;NN/&gt;&lt;OADevID/&gt;&lt;Key/&gt;&lt;/Account&gt;.
    /// ServiceType is the service id * 256 + 7 (SonosMusicService.GetSubscribedServices matches
    /// on it). An account linked through the service's own sign-in (it holds a key) sends a login
    /// token; the others send a session id got for the user name.
    /// </summary>
    internal class SonosAccount
    {
        public int ServiceType { get; set; }
        public string SerialNumber { get; set; }
        public string Username { get; set; }
        public string Nickname { get; set; }
        public string OADeviceID { get; set; }

        /// <summary>
        /// The refresh key of a linked account; SonosMusicService keeps the renewed one here.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The access token; empty until the service sends one with its first token refresh.
        /// </summary>
        public string Token { get; set; }

        public bool UsesLoginToken
        {
            get { return !string.IsNullOrEmpty(Key); }
        }

        /// <summary>
        /// Set for the accounts the zone group also lists as third-party media servers; they are
        /// browsed the general way.
        /// </summary>
        public bool IsThirdParty { get; set; }

        /// <summary>
        /// Reads the accounts page; deleted accounts are left out.
        /// </summary>
        public static SonosAccount[] Parse(string accountsXml)
        {
            var accounts = new List<SonosAccount>();

            foreach (XElement element in XDocument.Parse(accountsXml).Descendants("Account"))
            {
                if ((string)element.Attribute("Deleted") == "1")
                    continue;

                int serviceType;
                int.TryParse((string)element.Attribute("Type"), out serviceType);

                accounts.Add(new SonosAccount
                {
                    ServiceType = serviceType,
                    SerialNumber = (string)element.Attribute("SerialNum"),
                    Username = (string)element.Element("UN"),
                    Nickname = (string)element.Element("NN"),
                    OADeviceID = (string)element.Element("OADevID"),
                    Key = (string)element.Element("Key"),
                });
            }

            return accounts.ToArray();
        }
    }
}
