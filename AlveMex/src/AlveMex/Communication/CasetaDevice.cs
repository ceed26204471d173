/*
 * Holds the descriptive fields of one Caseta device: name, type, zone, button group and virtual
 * button.
 */
using System;
using Zeroconf;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class CasetaDevice
    {
        public string Name { get; set; } 
        public string Type { get; set; }
        public int Zone { get; set; }
        public int ButtonGroup { get; set; }
        public int VirtualButton { get; set; }
    }
}
