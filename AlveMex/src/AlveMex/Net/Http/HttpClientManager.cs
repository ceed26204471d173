/*
 * Hands out HttpClient instances, reusing one per combination of options through a static
 * dictionary guarded by a single lock. PrivateGet turns the options into a string key and returns
 * the pooled client for that key if there is one. Otherwise it builds either a ManagedHttpClient
 * over an HttpClientHandler or a NativeHttpClient from NativeHttpClientArgs, then stores it under
 * the key. A pooled client is shared by every caller that asks for the same options, so one caller
 * disposing it would affect the others.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace AlveMex.Net.Http
{
    static class HttpClientManager
    {
        /// <summary>
        /// Serialises the key lookup, client construction and dictionary insert, so two threads
        /// asking for the same options cannot both add under one key, which Dictionary.Add would
        /// reject with an exception.
        /// </summary>
        static readonly object _synchandle = new object();

        static Dictionary<string, HttpClient> cameraConnections = new Dictionary<string, HttpClient>();

        /// <summary>
        /// Uses every default, so it maps to the key "False:True:False:True" and returns a pooled
        /// native client.
        /// </summary>
        public static HttpClient Get() => PrivateGet();

        /// <summary>
        /// noReUsePool gives a client of its own, neither taken from nor kept in the pool (for a
        /// response that stays open as a long-lived stream).
        /// </summary>
        public static HttpClient Get(bool managed = false, bool saveCookies = true, bool ignoreCertificateErrors = false, NetworkCredential credentials = null, bool autoRedirect = true, bool noReUsePool = false) => PrivateGet(managed, saveCookies, ignoreCertificateErrors, credentials, autoRedirect, noReUsePool);


        static HttpClient PrivateGet(bool managed = false, bool useCookies = true, bool ignoreCertificateErrors = false, NetworkCredential networkCredentials = null, bool followRedirects = true, bool noReUsePool = false)
        {
            HttpClient clientHandler;
            string clientHandlerKey;

            lock(_synchandle)
            {
                // bool.ToString gives "True" or "False", so the default options give
                // "False:True:False:True"; with credentials the user name and password are
                // appended, so each distinct credential pair gets its own client.
                clientHandlerKey = networkCredentials != null ? string.Join(":", managed.ToString(), useCookies.ToString(), ignoreCertificateErrors.ToString(), followRedirects.ToString(), networkCredentials.UserName, networkCredentials.Password) : string.Join(":", managed.ToString(), useCookies.ToString(), ignoreCertificateErrors.ToString(), followRedirects.ToString());

                // With noReUsePool this lookup is skipped and so is the later Add, so a fresh
                // client is built on every call and never shared.
                if(!noReUsePool && cameraConnections.TryGetValue(clientHandlerKey, out clientHandler))
                    return clientHandler;

                var credentials = networkCredentials;

                if (managed)
                {
                    // Managed WebRequest handler
                   var webRequestHandler = new HttpClientHandler()
                    {
                        Credentials = credentials,
                        UseCookies = useCookies,
                        AllowAutoRedirect = followRedirects
                    };

                    if (ignoreCertificateErrors)
                    {
                        try
                        {
                            webRequestHandler.ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, cetChain, policyErrors) => {
                                return true;
                            };
                        }
                        catch
                        {
                        }
                    }


                    clientHandler = new ManagedHttpClient(webRequestHandler);
                }
                else
                {
                    // Native WebRequest handler
                    clientHandler = new NativeHttpClient(new NativeHttpClientArgs()
                    {
                        Credentials = credentials,
                        IgnoreCertificateErrors = ignoreCertificateErrors,
                        UseCookies = useCookies,
                        AllowAutoRedirect = followRedirects,
                    });
                }                       

                // Add client to list
                if (!noReUsePool)
                    cameraConnections.Add(clientHandlerKey, clientHandler);
            }
            

            return clientHandler;
        }
    }
}
