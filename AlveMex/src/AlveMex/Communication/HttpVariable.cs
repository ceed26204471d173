/*
 * Wraps an AlveMex.Data.HttpVariable record as a device variable, passing its request fields and
 * status settings through, and reports whether a status can be read from it.
 */
using System.Net.Http;

using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class HttpVariable : BaseDeviceVariable
    {
        /// <summary>
        /// Null when the base data is not a AlveMex.Data.HttpVariable, since the cast uses "as".
        /// </summary>
        public new AlveMex.Data.HttpVariable Data => base.Data as AlveMex.Data.HttpVariable;
        public string Content => Data.Content;
        public string ContentType => Data.ContentType;
        public HttpMethod Method { get; }
        public string URI => Data.URI;
        /// <summary>
        /// Casts the stored status source value to the HttpStatusSource enum on each read.
        /// </summary>
        public HttpStatusSource StatusSource => (HttpStatusSource)Data.StatusSource;
        public string StatusPath => Data.StatusPath;

        public HttpVariable(AlveMex.Data.HttpVariable data) : base(data)
        {
            // Converted once here and stored, while the other properties read through Data on
            // every access.
            Method = HttpClientBase.ConvertToHttpMethod(data.Method);
        }

        /// <summary>
        /// True for any status source other than None.
        /// </summary>
        public override bool providesStatus()
        {
            if (StatusSource == HttpStatusSource.None)
                return false;
            return true;
        }
    }
}
