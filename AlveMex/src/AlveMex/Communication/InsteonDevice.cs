/*
 * Describes one Insteon device: it is created with only an ID and an empty variable list, then
 * Initialize fills in its name, IDs and category codes. The Is* properties classify the device
 * from the device category, subcategory and icon codes. Before Initialize, every code is zero, so
 * all of these flags read false.
 */
using System;
using System.Collections.Generic;

namespace AlveMex.Communication
{
    internal class InsteonDevice
    {
        public string DeviceID { get; private set; }

        public string DeviceName { get; private set; }

        public string HouseID { get; private set; }

        public string InsteonID { get; private set; }

        public int IconId { get; private set; }

        /// <summary>
        /// Only this property and the variable list can be changed after Initialize; the rest are
        /// set privately.
        /// </summary>
        public DateTime StatusCommandsSent { get; set; }

        public List<InsteonVariable> Variables { get; }

        private int DevCat { get; set; }

        private int SubCat { get; set; }

        public bool IsLight => DevCat == 0x01 || DevCat == 0x02;

        public bool IsFanLinc
        {
            get
            {
                return DevCat == 0x1 && SubCat == 46;
            }
        }

        /// <summary>
        /// An IoLinc counts as a garage door unless its icon marks it as a fan.
        /// </summary>
        public bool IsGarageDoor => IsIoLinc && !IsFan;

        public bool IsThermostat => DevCat == 0x05;

        public bool IsIoLinc => DevCat == 0x07;

        public bool IsFan => IconId == 10 || IconId == 14;

        public bool IsLoadController => DevCat == 0x9 && (SubCat == 10 || SubCat == 11);

        public InsteonDevice(string deviceId)
        {
            this.DeviceID = deviceId;
            this.Variables = new List<InsteonVariable>();
        }

        /// <summary>
        /// Overwrites all identifying fields at once and can be called again to replace them.
        /// </summary>
        public void Initialize(string deviceName, string insteonId, int devCat, int subCat, int iconId, string houseId)
        {
            this.DeviceName = deviceName;
            this.InsteonID = insteonId;
            this.DevCat = devCat;
            this.SubCat = subCat;
            this.IconId = iconId;
            this.HouseID = houseId;
        }
    }
}
