/*
 * Keeps one discovery service per supported device data type, built once when the class is first
 * used. Callers look a service up either by a Type or by the runtime type of an ISourceInfo, and
 * get the same shared instance each time. A type that is not registered returns null rather than
 * throwing. The match is by exact type, so a subclass of a registered type is not found.
 */
using System;
using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal static class DiscoveryServices
    {
        /// <summary>
        /// Keyed by exact data type; each value is a single instance reused by every caller.
        /// </summary>
        static readonly Dictionary<Type, IDiscoveryService> _services;

        static DiscoveryServices()
        {
            _services = new Dictionary<Type, IDiscoveryService>();
            _services.Add(typeof(AlveMex.Data.GoogleCast), new GoogleCastDiscoveryService());
            _services.Add(typeof(AlveMex.Data.CasetaClient), new CasetaSourceDiscoveryService());
            _services.Add(typeof(AlveMex.Data.HarmonyHub), new HarmonySourceDiscoveryService());
            _services.Add(typeof(AlveMex.Data.HeosClient), new HeosDiscoveryService());
            _services.Add(typeof(AlveMex.Data.Sonos), new SonosDiscoveryService());
            _services.Add(typeof(AlveMex.Data.WeMoDevice), new WemoDiscoveryService());
            _services.Add(typeof(AlveMex.Data.YamahaDevice), new YamahaDiscoveryService());
            _services.Add(typeof(AlveMex.Data.HueBridge), new HueDiscoveryService());
            // Denon and Marantz use the same service class, but each gets its own instance.
            _services.Add(typeof(AlveMex.Data.DenonDevice), new DMDiscoveryService());
            _services.Add(typeof(AlveMex.Data.MarantzDevice), new DMDiscoveryService());
            _services.Add(typeof(AlveMex.Data.ZipatoClient), new ZipatoDiscoveryService());
            _services.Add(typeof(AlveMex.Data.VeraController), new VeraDiscoveryService());
            // The three ISCP-based brands share one service class and are told apart by the brand
            // name passed in.
            _services.Add(typeof(AlveMex.Data.IntegraDevice), new IscpDiscoveryService("Integra"));
            _services.Add(typeof(AlveMex.Data.OnkyoDevice), new IscpDiscoveryService("Onkyo"));
            _services.Add(typeof(AlveMex.Data.PioneerDevice), new IscpDiscoveryService("Pioneer"));
            _services.Add(typeof(AlveMex.Data.Dlna), new DlnaDiscoveryService());
            _services.Add(typeof(AlveMex.Data.WebOSTV), new WebOSTVDiscoveryService());
            _services.Add(typeof(AlveMex.Data.IPCamera), new IPCameraDiscoveryService());
            _services.Add(typeof(AlveMex.Data.Onvif), new OnvifDiscoveryService());
        }

        /// <summary>
        /// Returns null for an unregistered type or a subclass of a registered one; a null type
        /// makes TryGetValue throw.
        /// </summary>
        public static IDiscoveryService Get(Type sourceType)
        {
            if (_services.TryGetValue(sourceType, out var service))
            {
                return service;
            }
            return null;
        }

        /// <summary>
        /// Calls GetType on source, so a null source throws before the lookup; unregistered runtime
        /// types give null.
        /// </summary>
        public static IDiscoveryService Get(ISourceInfo source)
        {
            var type = source.GetType();
            if (_services.TryGetValue(type, out var service))
            {
                return service;
            }
            return null;
        }
    }
}
