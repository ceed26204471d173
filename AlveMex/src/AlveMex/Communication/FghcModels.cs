/*
 * Plain data models for devices, scenes and rooms, plus the mapping from textual device type
 * identifiers to the FghcType enum. FghcDevice holds identity, parent and room links, flags,
 * property and action maps, child devices and virtual elements. SetType is the only logic: it
 * resolves a type string through GetTypeEnum and falls back to a base type string when the first
 * is not recognized. The scene and room classes carry only settable fields.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AlveMex.Communication
{
    internal class FghcDevice
    {        
        public String ID
        {
            get;
            set;
        }

        public String ParentID
        {
            get;
            set;
        }

        public String RoomID
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }

        public FghcType Type
        {
            get;
            set;
        }

        public Boolean Enabled
        {
            get;
            set;
        }

        public Boolean Visible
        {
            get;
            set;
        }

        /// <summary>
        /// Get-only and created in the constructor, so callers fill this map instead of replacing
        /// it, and it is never null.
        /// </summary>
        public Dictionary<String, Object> Properties
        {
            get;
        }

        /// <summary>
        /// Not set by the constructor, so it stays null until assigned; the same holds for
        /// Interfaces and VirtualElements.
        /// </summary>
        public Dictionary<String, string> Actions
        {
            get;
            set;
        }          

        /// <summary>
        /// Starts as an empty list in the constructor, so child devices can be added without a null
        /// check.
        /// </summary>
        public List<FghcDevice> Children
        {
            get;
            set;
        }

        public String[] Interfaces
        {
            get;
            set;
        }

        public Dictionary<String, FghcVirtualElement> VirtualElements
        {
            get;
            set;
        }            

        public bool SupportsFanModeOn => true;

        /// <summary>
        /// Only the ID, the child list and the property map are set here; every other field keeps
        /// its default until assigned.
        /// </summary>
        public FghcDevice(String id)
        {
            ID = id;
            Children = new List<FghcDevice>();
            Properties = new Dictionary<String, Object>();
        }

        /// <summary>
        /// Tries the specific type first and uses the base type only when the first is unknown. For
        /// example, "com.fibaro.FGD212" gives multilevelSwitch directly, while an unrecognized type
        /// with base type "com.fibaro.binarySwitch" gives binarySwitch. When neither string is
        /// known, Type becomes unknown.
        /// </summary>
        public void SetType(String type, String baseType)
        {
            var t = GetTypeEnum(type);
            if (t == FghcType.unknown)
            {
                t = GetTypeEnum(baseType);
            }
            Type = t;
        }

        /// <summary>
        /// Folds several model-specific identifiers into one generic category, so
        /// "com.fibaro.FGWP101", "com.fibaro.FGWP102" and "com.fibaro.binarySwitch" all give
        /// binarySwitch. Matching is exact and case-sensitive, and a null string matches no case,
        /// so it reaches the default and gives unknown.
        /// </summary>
        private FghcType GetTypeEnum(String type)
        {
            switch (type)
            {
                case "com.fibaro.binarySwitch":             
                case "com.fibaro.FGWP101":           
                case "com.fibaro.FGWP102":
                    return FghcType.binarySwitch;                      
                case "com.fibaro.FGRGBW441M":
                case "com.fibaro.colorController":
                    return FghcType.colorController;
                case "com.fibaro.multilevelSwitch":
                case "com.fibaro.FGD212":
                    return FghcType.multilevelSwitch;            
                case "com.fibaro.FGWR111":                      
                case "com.fibaro.FGRM222":                        
                case "com.fibaro.FGR221":                      
                case "com.fibaro.FGR":                                            
                case "com.fibaro.rollerShutter":                   
                case "com.fibaro.baseShutter":
                    return FghcType.rollerShutter;               
                case "com.fibaro.barrier":
                    return FghcType.barrier;
                case "com.fibaro.doorLock":
                    return FghcType.doorLock;
                case "com.fibaro.temperatureSensor":
                    return FghcType.temperatureSensor;
                case "com.fibaro.humiditySensor":
                    return FghcType.humiditySensor;
                case "com.fibaro.lightSensor":
                    return FghcType.lightSensor;               
                case "com.fibaro.doorWindowSensor":                         
                case "com.fibaro.doorSensor":
                    return FghcType.doorWindowSensor;                         
                case "com.fibaro.motionSensor":               
                case "com.fibaro.FGMS001":                        
                case "com.fibaro.FGMS001v2":
                case "com.fibaro.FGBHMS001":
                    return FghcType.motionSensor;
                case "com.fibaro.floodSensor":
                    return FghcType.floodSensor;                
                case "com.fibaro.hvacSystem":                
                case "com.fibaro.thermostatDanfoss":
                    return FghcType.hvacSystem;                      
                case "com.fibaro.setPoint":               
                case "com.fibaro.FGT001":
                    return FghcType.setPoint;
                case "com.fibaro.operatingMode":
                    return FghcType.operatingMode;                    
                case "com.fibaro.fanMode":
                    return FghcType.fanMode;                         
                case "com.fibaro.voipUser":                       
                // Not every accepted identifier carries the dotted prefix; "HC_user" here and
                // "virtual_device" below are matched as they stand.
                case "HC_user":
                    return FghcType.user;
                case "com.fibaro.zwavePrimaryController":
                    return FghcType.controller;
                case "com.fibaro.zwaveDevice":                    
                case "com.fibaro.device":
                    return FghcType.device;                                
                case "com.fibaro.yrWeather":                   
                case "com.fibaro.weather":                  
                case "com.fibaro.yahooWeather":
                    return FghcType.weather;
                case "com.fibaro.accelerometer":
                    return FghcType.accelerometer;
                case "com.fibaro.heatDetector":
                    return FghcType.heatDetector;
                case "com.fibaro.seismometer":
                    return FghcType.seismometer;               
                case "com.fibaro.smokeSensor":                                
                case "com.fibaro.FGSS001":
                    return FghcType.smokeSensor;
                case "com.fibaro.multimedia":
                    return FghcType.multimedia;
                case "com.fibaro.remoteController":
                    return FghcType.remoteController;
                case "virtual_device":
                    return FghcType.virtualDevice;
                case "com.fibaro.windSensor":
                    return FghcType.windSensor;
                case "com.fibaro.coDetector":                
                case "com.fibaro.FGCD001":
                    return FghcType.coDetector;
                case "com.fibaro.binarySensor":
                    return FghcType.binarySensor;
                default:
                    return FghcType.unknown;
            }
        }
    }

    /// <summary>
    /// A scene entry with only an ID and a display name.
    /// </summary>
    internal class FghcScene
    {        
        public String ID
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }
    }

    internal class FghcRoom
    {        
        public String ID
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }

        /// <summary>
        /// Not set by any constructor, so it stays null until assigned.
        /// </summary>
        public Dictionary<String, String> DefaultSensors
        {
            get;
            set;
        }
    }
}
