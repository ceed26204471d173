/*
 * Settings for NativeHttpClient's handler. The constructor supplies the defaults: no credentials,
 * cookies and redirects on, certificate errors not ignored, and a 100-second timeout, the same
 * value the managed client uses.
 */
using System;
using System.Net;

namespace AlveMex.Net.Http
{
    internal class NativeHttpClientArgs
    {
        internal NetworkCredential Credentials { get; set; }

        internal bool UseCookies { get; set; }

        internal bool AllowAutoRedirect { get; set; } 

        internal bool IgnoreCertificateErrors { get; set; }

        internal TimeSpan Timeout { get; set; }

        public NativeHttpClientArgs()
        {
            Credentials = null;
            UseCookies = true;
            AllowAutoRedirect = true;
            IgnoreCertificateErrors = false;
            Timeout = TimeSpan.FromSeconds(100);
        }
    }
}
