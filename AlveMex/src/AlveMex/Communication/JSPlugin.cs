/*
 * Holds what a JavaScript plugin and its host share: callback slots for connect, disconnect,
 * device synchronization, polling and change requests, two interval values, a Jint device object,
 * default settings and a name. The class only stores these values and invokes none of the
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;
using System.Reflection;
using Jint;
using Jint.Runtime;
using Jint.Native;
using Jint.Native.Object;
using Newtonsoft.Json;

namespace AlveMex.Communication
{
    class JSPlugin
    {
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public Action OnConnect = null;
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public int ChangeInterval { get; set; } = 250;

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public Action OnSynchronizeDevices = null;

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public Action OnDisconnect = null;

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public Action OnPoll = null;
        /// <summary>
        /// Defaults to -1, while ChangeInterval defaults to 250.
        /// </summary>
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public int PollingInterval { get; set; } = -1;

        /// <summary>
        /// Receives a Jint value, a string and an object per request.
        /// </summary>
        [Obfuscation(Feature = "renaming", Exclude = true)]
        public Action<JsValue, string, object> OnChangeRequest = null;

        internal CancellationToken CancellationToken { get; set; }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public ObjectInstance Devices { get; set; }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public JSSettings Settings { get; }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public IDictionary<string, object> DefaultSettings { get; set; }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public string Name { get; set; }

        /// <summary>
        /// Settings has no setter, so the instance passed here stays fixed for the object's
        /// lifetime, and a null argument is stored unchecked.
        /// </summary>
        public JSPlugin(JSSettings settings)
        {
            Settings = settings;
        }
    }
}
