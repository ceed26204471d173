using System;
using System.Collections.Generic;
using System.Linq;
using AlveMex.Data;
using Jint;
using Jint.Native;
using Jint.Native.Function;
using Jint.Native.Object;
using Jint.Runtime.Interop;

namespace AlveMex.Communication
{
    /// <summary>
    /// Base of the host objects a plugin script constructs (HTTPClient, TCPClient, WebSocket,
    /// MQTTClient): JSTypeReference sets Plugin, whose CancellationToken ends their calls.
    /// </summary>
    internal abstract class JSPluginDependentObject
    {
        internal JSPlugin Plugin { get; set; }
    }

    /// <summary>
    /// The engine host objects use to build script values (error objects, parsed JSON) outside a
    /// plugin's own engine.
    /// </summary>
    internal static class JSDefaultEngine
    {
        public static Engine Engine { get; } = new Engine();
    }

    /// <summary>
    /// A constructor for scripts ("new HTTPClient()"): builds the host object through Jint's
    /// TypeReference and hands it the plugin it belongs to.
    /// </summary>
    internal sealed class JSTypeReference : FunctionInstance, IConstructor
    {
        private readonly JSPlugin _plugin;
        private readonly TypeReference _typeReference;

        private JSTypeReference(JSPlugin plugin, Engine engine, TypeReference typeReference)
            : base(engine, null, null, false)
        {
            _plugin = plugin;
            _typeReference = typeReference;
            Prototype = engine.Function.PrototypeObject;
            Extensible = false;
        }

        public static JSTypeReference CreateTypeReference(JSPlugin plugin, Engine engine, Type type)
        {
            return new JSTypeReference(plugin, engine, TypeReference.CreateTypeReference(engine, type));
        }

        public override JsValue Call(JsValue thisObject, JsValue[] arguments)
        {
            return Construct(arguments);
        }

        public ObjectInstance Construct(JsValue[] arguments)
        {
            ObjectInstance instance = _typeReference.Construct(arguments);
            if ((instance as IObjectWrapper)?.Target is JSPluginDependentObject dependent)
            {
                dependent.Plugin = _plugin;
            }
            return instance;
        }
    }

    /// <summary>
    /// plugin.Devices: the script's devices, one property per device Id.
    /// </summary>
    internal sealed class JSDevices : ObjectInstance
    {
        public JSDevices(Engine engine) : base(engine)
        {
            Extensible = true;
        }
    }

    /// <summary>
    /// Converts script values for host members; functions become delegates (the plugin callbacks)
    /// and objects dictionaries (DefaultSettings).
    /// </summary>
    internal sealed class JSTypeConverter : DefaultTypeConverter
    {
        public JSTypeConverter(Engine engine) : base(engine)
        {
        }
    }

    /// <summary>
    /// plugin.Settings: the values of the plugin's settings (PluginSetting name/value) by name.
    /// </summary>
    internal sealed class JSSettings
    {
        private readonly AlveMex.Data.Plugin _data;

        public JSSettings(AlveMex.Data.Plugin data)
        {
            _data = data;
        }

        public string this[string name]
        {
            get { return _data.Settings?.FirstOrDefault(x => x.Name == name)?.Value; }
            set
            {
                PluginSetting setting = _data.Settings?.FirstOrDefault(x => x.Name == name);
                if (setting != null)
                    setting.Value = value;
            }
        }
    }

    /// <summary>
    /// The value of a "Color" change request: the requested colour text.
    /// </summary>
    internal sealed class JSColor
    {
        public string value { get; }

        public JSColor(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }

    /// <summary>
    /// The response a plugin's HTTPClient request gives the script.
    /// </summary>
    internal sealed class JSHttpResponse
    {
        public int status;
        public string statusText;
        public IDictionary<string, string> headers;
        public object data;
    }

    /// <summary>
    /// A message a plugin's MQTTClient received.
    /// </summary>
    internal sealed class JSMqttMessage
    {
        public string topic;
        public JSMqttPayload payload;
    }
}
