using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    /// <summary>
    /// UPNP device.
    /// </summary>
    [XmlType("device")]
    public class Device
    {
        /// <summary>
        /// The device descriptor uri.
        /// </summary>
        [XmlElement("deviceType")]
        public string DeviceType { get; set; }

        /// <summary>
        /// A short description.
        /// </summary>
        [XmlElement("friendlyName")]
        public string FriendlyName { get; set; }

        /// <summary>
        /// Manufacturer name.
        /// </summary>
        [XmlElement("manufacturer")]
        public string Manufacturer { get; set; }

        /// <summary>
        /// Manufacturer's URL.
        /// </summary>
        [XmlElement("manufacturerURL")]
        public string ManufacturerUrl { get; set; }

        /// <summary>
        /// Long description for end user.
        /// </summary>
        [XmlElement("modelDescription")]
        public string ModelDescription { get; set; }

        /// <summary>
        /// Model name.
        /// </summary>
        [XmlElement("modelName")]
        public string ModelName { get; set; }

        /// <summary>
        /// Model number.
        /// </summary>
        [XmlElement("modelNumber")]
        public string ModelNumber { get; set; }

        /// <summary>
        /// Web site for model.
        /// </summary>
        [XmlElement("modelURL")]
        public string ModelUrl { get; set; }

        /// <summary>
        /// Serial number.
        /// </summary>
        [XmlElement("serialNumber")]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Unique Device Name.
        /// </summary>
        [XmlElement("UDN")]
        public string Udn { get; set; }

        /// <summary>
        /// Universal product code.
        /// </summary>
        [XmlElement("UPC")]
        public string Upc { get; set; }

        /// <summary>
        /// Icons for this device.
        /// </summary>
        [XmlArray("iconList")]
        public List<Icon> Icons { get; set; }

        /// <summary>
        /// A list of services available on this device.
        /// </summary>
        [XmlArray("serviceList")]
        public List<Service> Services { get; set; }

        /// <summary>
        /// A list of devices emulated by this device.
        /// </summary>
        [XmlArray("deviceList")]
        public List<Device> Devices { get; set; }

        /// <summary>
        /// The room the device is placed in.
        /// </summary>
        [XmlElement("roomName")]
        public string RoomName { get; set; }

        /// <summary>
        /// The firmware version a Sonos player reports.
        /// </summary>
        [XmlElement("softwareVersion")]
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// The port of the device's web API.
        /// </summary>
        [XmlElement("X_WebAPIPort", Namespace = "http://www.dmglobal.com")]
        public int X_WebAPIPort { get; set; }

        /// <summary>
        /// Finds the device in this device or any sub devices.
        /// </summary>
        /// <param name="udn">The Unique Device Name.</param>
        /// <returns></returns>
        public Device Find(string udn)
        {
            // Ordinal, case-sensitive comparison; a null udn matches a device whose Udn is also
            // null. This device is tested before its children, so a parent sharing a child's UDN
            // is returned.
            if (Udn == udn)
            {
                return this;
            }

            // A missing device list is treated as having no sub devices.
            if (Devices == null)
            {
                return null;
            }

            // Depth-first in list order: a match inside an earlier child's subtree is returned
            // even if a later sibling also matches.
            foreach (var device in Devices)
            {
                var result = device.Find(udn);
                if (result != null)
                {
                    return result;
                }
            }

            // Null means no device in this whole subtree carries the UDN.
            return null;
        }
    }
}
