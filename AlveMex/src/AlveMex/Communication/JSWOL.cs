/*
 * Lets scripts send a Wake-on-LAN request for a MAC address, optionally to a given address and
 * port. Any failure, including a cancellation, is rethrown as a JavaScript error that carries only
 * the message text.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using AlveMex.Communication;
using AlveMex.Net.Udp;
using Jint;
using Jint.Native.Object;
using Jint.Runtime;

namespace AlveMex.Communication
{
    internal class JSWOL
    {
        public JSWOL()
        {
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void wake(string mac)
        {
            wake(mac, null);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void wake(string mac, IDictionary<string, object> options)
        {
            try
            {
                var address = (string)null;
                var port = (int?)null;

                if (options != null)
                {
                    // A non-string address becomes null through the as cast, leaving the default
                    // target. The port goes through Convert.ToInt32, so a script number such as
                    // 9.0 becomes 9, and a value it cannot convert throws and is reported as a
                    // script error.
                    if (options.TryGetValue("address", out var objAddress))
                    {
                        address = objAddress as string;
                    }

                    if (options.TryGetValue("port", out var objPort))
                    {
                        port = Convert.ToInt32(objPort);
                    }
                }
                
                WakeOnLan.Send(mac, address, port).WaitAndDiscardAggregateExceptions();
            }
            catch (Exception ex)
            {
                // The error object holds only the message, so the exception type and stack trace
                // are not passed to the script.
                var error = new ObjectInstance(JSDefaultEngine.Engine) {Extensible = true};
                error.Put("message", ex.Message, false);
                throw new JavaScriptException(error);
            }
        }
    }
}
