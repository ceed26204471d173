using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.XPath;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Http;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// The generic HTTP source (data HttpClient). Setting a variable sends the variable's request
    /// (its URI relative to the source URI; the value and "$AlveMex.X.Value" references are put in
    /// with ReplaceAlveMexFlags). Values are read either from the shared status request, polled
    /// every RefreshRate milliseconds, or from the answer to the variable's own request; the
    /// StatusPath picks the value out of the answer: a JSON path ("$..."), an XPath ("/..."), or
    /// otherwise a regular expression. Without a path the whole answer is the value.
    /// </summary>
    internal class HttpClientBase : BaseDeviceSource
    {
        HttpClient _http;

        public new AlveMex.Data.HttpClient Data => base.Data as AlveMex.Data.HttpClient;

        internal HttpStatusRequest StatusRequest { get; private set; }

        public HttpClientBase(AlveMex.Data.HttpClient data) : base(data, new DefaultVariableGenerator())
        {
        }

        public static HttpMethod ConvertToHttpMethod(AlveMex.Data.HttpMethod method)
        {
            switch (method)
            {
                case AlveMex.Data.HttpMethod.HEAD: return HttpMethod.Head;
                case AlveMex.Data.HttpMethod.POST: return HttpMethod.Post;
                case AlveMex.Data.HttpMethod.PUT: return HttpMethod.Put;
                case AlveMex.Data.HttpMethod.DELETE: return HttpMethod.Delete;
                case AlveMex.Data.HttpMethod.OPTIONS: return HttpMethod.Options;
                default: return HttpMethod.Get;
            }
        }

        protected override bool CanConnect => Uri.TryCreate(Data.URI, UriKind.Absolute, out Uri uri) ? NetworkInformation.IsAccessible(uri) : NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source)
        {
            return Data.URI == ((HttpClientBase)source).Data.URI;
        }

        public override bool CanSyncDeviceObjects => false;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new HttpVariable(data as AlveMex.Data.HttpVariable);
        }

        protected override Task Connect(CancellationToken cancellationToken)
        {
            _http = HttpClientManager.Get(Data.AlternateImplementation, true, Data.IgnoreCertificateErrors, null, true);

            var request = Data.StatusRequest;
            StatusRequest = request != null && !string.IsNullOrEmpty(request.URI)
                ? new HttpStatusRequest { URI = request.URI, Content = request.Content, ContentType = request.ContentType, Method = ConvertToHttpMethod(request.Method) }
                : null;
            return Task.FromResult(0);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await RefreshStatus(cancellationToken);
            // Without a refresh rate the status is read once after connecting.
            await Task.Delay(Data.RefreshRate > 0 ? Data.RefreshRate : Timeout.Infinite, cancellationToken);
        }

        async Task RefreshStatus(CancellationToken cancellationToken)
        {
            var variables = Variables.OfType<HttpVariable>().Where(x => x.StatusSource == AlveMex.Data.HttpStatusSource.StatusRequest).ToArray();
            if (StatusRequest == null || variables.Length == 0)
                return;

            string response = await Send(StatusRequest.Method, StatusRequest.URI.ReplaceAlveMexFlags(), StatusRequest.Content.ReplaceAlveMexFlags(), StatusRequest.ContentType, cancellationToken);
            foreach (var variable in variables)
                variable.SetVariable(Extract(response, variable.StatusPath));
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var httpVariable = (HttpVariable)variable;
            string response = await Send(httpVariable.Method,
                (httpVariable.URI ?? string.Empty).ReplaceAlveMexFlags(httpVariable.Name, value),
                httpVariable.Content.ReplaceAlveMexFlags(httpVariable.Name, value),
                httpVariable.ContentType,
                cancellationToken);

            switch (httpVariable.StatusSource)
            {
                case AlveMex.Data.HttpStatusSource.VariableRequest:
                    httpVariable.SetVariable(Extract(response, httpVariable.StatusPath));
                    break;
                case AlveMex.Data.HttpStatusSource.StatusRequest:
                    await RefreshStatus(cancellationToken);
                    break;
            }
        }

        async Task<string> Send(HttpMethod method, string uri, string content, string contentType, CancellationToken cancellationToken)
        {
            Uri requestUri = Uri.TryCreate(uri, UriKind.Absolute, out Uri absolute) ? absolute : new Uri(new Uri(Data.URI), uri);
            using (var request = new HttpRequestMessage(method, requestUri))
            {
                foreach (var header in Data.Headers ?? Enumerable.Empty<AlveMex.Data.HttpHeader>())
                    request.Headers.TryAddWithoutValidation(header.Name, header.Value.ReplaceAlveMexFlags());

                if (!string.IsNullOrEmpty(content))
                    request.Content = new StringContent(content, Encoding.UTF8, string.IsNullOrEmpty(contentType) ? "text/plain" : contentType);

                using (var response = await _http.SendAsync(request, cancellationToken))
                {
                    string text = await response.Content.ReadAsStringAsync();
                    response.EnsureSuccessStatusCode();
                    return text;
                }
            }
        }

        static string Extract(string response, string path)
        {
            if (string.IsNullOrEmpty(path))
                return response;

            if (path.StartsWith("$"))
            {
                JToken json = response.ToJContainer();
                return json?.EvaluateJsonPath(path);
            }

            if (path.StartsWith("/"))
                return XPathFactory.Create(response).SelectValue(path) ?? string.Empty;

            Match match = Regex.Match(response, path);
            return match.Success ? match.Value : string.Empty;
        }
    }
}
