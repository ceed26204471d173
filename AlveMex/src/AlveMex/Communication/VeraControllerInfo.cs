/*
 * Holds connection and identity details for one Vera controller. The serial number is fixed at
 * construction and read-only, while the address, servers, account, identity and version are
 * assigned afterwards.
 */
using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class VeraControllerInfo 
    {
        public String IpAddress { get; set; }
        public String SerialNumber { get; }
        public String DeviceServer { get; set; }
        public String EventServer { get; set; }
        public String PkAccount { get; set; }
        public VeraIdentity Identity { get; set; }
        public AlveMex.Data.VeraVersion Version { get; set; }

        public VeraControllerInfo(String serialNumber)
        {
            this.SerialNumber = serialNumber;
        }
    }
}
