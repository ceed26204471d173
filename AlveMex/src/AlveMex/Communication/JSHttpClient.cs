/*
 * Exposes HTTP verbs to plugin scripts as blocking calls that return a JSHttpResponse. Every verb
 * method hands its method, URI, body and options dictionary to send, which waits on sendAsync.
 * sendAsync takes credentials out of the URI, applies the options and encodes the body according
 * to its type and content type. It then sends the request through a client from HttpClientManager,
 * under a token that fires on either a timeout or the plugin's cancellation. The response body is
 * shaped by responseType, and any failure except cancellation reaches the script as a
 * JavaScriptException carrying a message and, once headers had arrived, the response.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net;
using System.Threading.Tasks;
using System.Globalization;
using System.Threading;
using System.Text;
using System.Linq;
using Jint.Runtime;
using Jint.Native;
using Jint.Native.Object;
using Newtonsoft.Json;
using AlveMex.Net.Http;
using Jint.Native.Json;

namespace AlveMex.Communication
{
    class JSHttpClient: JSPluginDependentObject
    {
        /// <summary>
        /// Starts from GET with no URI, so options must give 'url' (or a full 'baseURL') and may
        /// switch the verb with 'method'; without either the URI string is empty and building the
        /// Uri throws, which reaches the script as an error.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse request(IDictionary<string, object> options)
        {
            return send(HttpMethod.Get, null, null, options);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse get(string uri)
        {
            return send(HttpMethod.Get, uri, null, null);
        }
        /// <summary>
        /// In every overload that takes options, a 'url' or 'data' entry replaces the matching
        /// argument, because the options are applied after the arguments.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse get(string uri, IDictionary<string, object> options)
        {
            return send(HttpMethod.Get, uri, null, options);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse delete(string uri)
        {
            return send(HttpMethod.Delete, uri, null, null);
        }
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse delete(string uri, IDictionary<string, object> options)
        {
            return send(HttpMethod.Delete, uri, null, options);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse head(string uri)
        {
            return send(HttpMethod.Head, uri, null, null);
        }
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse head(string uri, IDictionary<string, object> options)
        {
            return send(HttpMethod.Head, uri, null, options);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse options(string uri)
        {
            return send(HttpMethod.Options, uri, null, null);
        }
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse options(string uri, IDictionary<string, object> options)
        {
            return send(HttpMethod.Options, uri, null, options);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse post(string uri)
        {
            return send(HttpMethod.Post, uri, null, null);
        }
        /// <summary>
        /// data may be a dictionary, a string or an array of byte-sized numbers; sendAsync picks
        /// the body encoding from that type.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse post(string uri, object data)
        {
            return send(HttpMethod.Post, uri, data, null);
        }
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse post(string uri, object data, IDictionary<string, object> options)
        {
            return send(HttpMethod.Post, uri, data, options);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse put(string uri)
        {
            return send(HttpMethod.Put, uri, null, null);
        }
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse put(string uri, object data)
        {
            return send(HttpMethod.Put, uri, data, null);
        }
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse put(string uri, object data, IDictionary<string, object> options)
        {
            return send(HttpMethod.Put, uri, data, options);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse patch(string uri)
        {
            // PATCH is built from its name, while the other verbs use HttpMethod's predefined
            // instances.
            return send(new HttpMethod("PATCH"), uri, null, null);
        }
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse patch(string uri, object data)
        {
            return send(new HttpMethod("PATCH"), uri, data, null);
        }
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public JSHttpResponse patch(string uri, object data, IDictionary<string, object> options)
        {
            return send(new HttpMethod("PATCH"), uri, data, options);
        }

        JSHttpResponse send(HttpMethod method, string uri, object data, IDictionary<string, object> options)
        {
            // Blocks until sendAsync completes so scripts get a synchronous result; how exceptions
            // leave the wait is decided by WaitAndDiscardAggregateExceptions.
            var task = sendAsync(method, uri, data, options);
            task.WaitAndDiscardAggregateExceptions();
            return task.Result;
        }

        JSHttpResponse GetTestResp()
        {
            JSHttpResponse resp = new JSHttpResponse();
            resp.data = "<?xml version='1.0' encoding='UTF-8'?><active_app><app xml:lang='en' id='hello'>Roku</app></active_app>";

            XDocument doc = XDocument.Parse((string)resp.data);
            resp.data = XmlToDynamic.Convert(doc.Root);

            return resp;
        }
        async Task<JSHttpResponse> sendAsync(HttpMethod method, string uri, object data, IDictionary<string, object> options)
        {
            // Defaults used when options leave a setting out: timeout 0 is passed unchanged to
            // TimeoutTokenSource, responses are read as JSON, redirects are followed and Basic
            // authorization is off.
            int timeout = 0;
            string responseType = "json";
            string baseURL = string.Empty, urlParams = string.Empty;
            bool followRedirects = true;
            bool auth = false;
            string contentType = null;
            NetworkCredential credentials = null;
            TimeoutTokenSource timeoutSource = null;
            JSHttpResponse result = null;

            try
            {
                if (uri != null)
                {
                    var url = new Uri(uri, UriKind.RelativeOrAbsolute);
                    if (url.IsAbsoluteUri && !string.IsNullOrEmpty(url.UserInfo))
                    {
                        credentials = HttpUtility.GetCredentials(url);
                        uri = uri.Replace(url.UserInfo + "@", string.Empty);
                    }
                }

                var msg = new HttpRequestMessage();
                try
                {
                    if (options != null)
                    {
                        // Keys match case-sensitively and unknown keys are ignored; a key may
                        // overwrite a value set from the arguments or taken from the URI.
                        foreach (var kvp in options)
                        {
                            var key = kvp.Key;
                            switch (key)
                            {
                                case "url":
                                    uri = kvp.Value as string;
                                    break;
                                case "method":
                                    // A non-string value gives a null name, which HttpMethod
                                    // rejects with an exception that ends up as a script error.
                                    method = new HttpMethod(kvp.Value as string);
                                    break;
                                case "baseURL":
                                    baseURL = kvp.Value as string;
                                    break;
                                case "headers":
                                    var headers = kvp.Value as IDictionary<string, object>;
                                    if (headers == null)
                                        break;
                                    foreach (var header in headers)
                                    {
                                        // Content-Type, matched in any letter case, is held back
                                        // because it must go on the content object created later;
                                        // other headers go on the request without validation.
                                        if (header.Key.ToLower() == "content-type")
                                        {
                                            contentType = header.Value.ToString();
                                        }
                                        else
                                        {
                                            msg.Headers.TryAddWithoutValidation(header.Key, header.Value.ToString());
                                        }
                                    }
                                    break;
                                case "params":
                                    var parameters = kvp.Value as IDictionary<string, object>;
                                    if (parameters == null)
                                        break;
                                    // The query text is appended verbatim after the URI when the
                                    // Uri is built, so any leading separator must come from
                                    // ConvertToQueryString.
                                    urlParams = parameters.ConvertToQueryString();
                                    break;
                                case "data":
                                    data = kvp.Value;
                                    break;
                                case "timeout":
                                    // Convert.ToInt32 rounds fractional numbers to the nearest
                                    // even integer on ties, so 1500.5 becomes 1500.
                                    timeout = Convert.ToInt32(kvp.Value);
                                    break;
                                case "auth":
                                    var creds = kvp.Value as IDictionary<string, object>;
                                    // Both username and password must be present or the entry is
                                    // ignored; their values must be strings or the cast throws.
                                    if (creds == null || !creds.ContainsKey("username") || !creds.ContainsKey("password"))
                                        break;

                                    credentials = new NetworkCredential((string)creds["username"], (string)creds["password"]);
                                    if (creds.TryGetValue("authType",out var authType))
                                    {
                                        // Only the exact value 'basic' sends a preemptive
                                        // Authorization header; otherwise the credentials are
                                        // handed to the HTTP client.
                                        if (authType?.ToString() == "basic")
                                        {
                                            auth = true;
                                        }
                                    }                                
                                    break;
                                case "responseType":
                                    responseType = (string)kvp.Value;
                                    break;
                                case "followRedirects":
                                    // Both this and the responseType cast throw on a value of the
                                    // wrong type, which turns into a script error.
                                    followRedirects = (bool)kvp.Value;
                                    break;
                            }
                        }
                    }

                    // Data of any type other than a dictionary, string or array, such as a number,
                    // leaves the request without a body.
                    if (data != null)
                    {
                        var dictData = data as IDictionary<string, object>;
                        if (dictData != null)
                        {
                            // Only the exact string application/x-www-form-urlencoded selects form
                            // encoding; any other content type, including one with a charset
                            // parameter, sends the dictionary as JSON, and the given content type
                            // is not applied.
                            if (contentType == "application/x-www-form-urlencoded")
                            {
                                var dict = new Dictionary<string, string>();
                                foreach (var kvp in dictData)
                                {
                                    // Booleans are lowercased so True is sent as true, and doubles
                                    // use the invariant culture so 1.5 is never written as 1,5; a
                                    // null value throws on ToString.
                                    if (kvp.Value is bool)
                                        dict.Add(kvp.Key, kvp.Value.ToString().ToLower());
                                    else if (kvp.Value is double num)
                                        dict.Add(kvp.Key, num.ToString(CultureInfo.InvariantCulture)); //Correct decimal values
                                    else
                                        dict.Add(kvp.Key, kvp.Value.ToString());
                                }
                                msg.Content = new FormUrlEncodedContent(dict);
                            }
                            else
                            {
                                msg.Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                            }
                        }
                        else if (data is string)
                        {
                            // A string body defaults to form encoding, and a missing charset is
                            // set to utf-8, so text/plain is sent as text/plain; charset=utf-8; an
                            // unparsable content type throws FormatException.
                            if (contentType == null)
                                contentType = "application/x-www-form-urlencoded";
                            var mediaType = MediaTypeHeaderValue.Parse(contentType);
                            if (mediaType.CharSet == null)
                                mediaType.CharSet = Encoding.UTF8.WebName;
                            msg.Content = new StringContent(data as string, Encoding.UTF8);
                            // Assigning ContentType after construction replaces the default header
                            // StringContent created, keeping the caller's media type.
                            msg.Content.Headers.ContentType = mediaType;
                        }
                        else if (data is Array)
                        {
                            var array = data as Array;
                            var byteData = new byte[array.Length];
                            for (int i = 0; i < array.Length; i++)
                            {
                                // Each element goes through Convert.ToByte, so 2.6 becomes 3 and
                                // anything outside 0 to 255 throws OverflowException.
                                byteData[i] = Convert.ToByte(array.GetValue(i));
                            }
                            msg.Content = new ByteArrayContent(byteData);
                            if (contentType != null)
                                msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                        }
                    }

                    msg.Method = method;
                    msg.RequestUri = new Uri(baseURL + uri + urlParams);
                    // The token fires on either the timeout or the plugin's cancellation; TimedOut
                    // later tells the two apart.
                    timeoutSource = new TimeoutTokenSource(timeout, Plugin.CancellationToken);

                    // Basic credentials become a header and are then cleared so the client below
                    // is not also given them.
                    if (auth && credentials != null)
                    {
                        msg.Headers.TryAddWithoutValidation("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials.UserName + ":" + credentials.Password)));
                        credentials = null;
                    }

                    // arraybuffer, json and text are buffered during SendAsync; any other type,
                    // xml included, returns once headers arrive and reads the body afterwards, if
                    // at all.
                    var completionOption = (responseType == "arraybuffer" || responseType == "json" || responseType == "text")
                                            ? HttpCompletionOption.ResponseContentRead : HttpCompletionOption.ResponseHeadersRead;

                    var isSslRequest = msg.RequestUri.Scheme.ToLower() == "https";
                    var client = HttpClientManager.Get(false, true,
                        isSslRequest,
                        credentials, followRedirects);
                    try
                    {
                        using (var response = await client.SendAsync(msg, completionOption, timeoutSource.Token))
                        {
                            // Response and content headers are merged, with multiple values of one
                            // header joined by commas.
                            var headers = response.Content?.Headers == null ? response.Headers : response.Headers.Concat(response.Content.Headers);
                            result = new JSHttpResponse();
                            result.status = (int)response.StatusCode;
                            result.statusText = response.ReasonPhrase;
                            result.headers = headers.ToSafeDictionary(x => x.Key, y => string.Join(",", y.Value));

                            // A responseType outside the listed cases leaves data null and still
                            // returns the status and headers.
                            switch (responseType)
                            {
                                case "arraybuffer":
                                    result.data = await response.Content.ReadAsByteArrayAsync();
                                    break;
                                case "json":
                                case "text":
                                case "xml":
                                    var contentHeader = response.Content.Headers.ContentType;
                                    // Quotes around the charset, as in charset="utf-8", are
                                    // removed so ReadAsStringAsync can resolve the encoding.
                                    if (contentHeader != null && contentHeader.CharSet != null && contentHeader.CharSet.Contains("\""))
                                    {
                                        contentHeader.CharSet = contentHeader.CharSet.Replace("\"", "");
                                    }
                                    result.data = await response.Content.ReadAsStringAsync();
                                    if (responseType == "json")
                                    {
                                        string text = ((string)result.data).Trim();
                                        int end = text.Length;
                                        // Only text wrapped in matching braces or brackets is
                                        // parsed, so a body of 42 stays a string; a parse failure
                                        // also keeps the string.
                                        if (end > 0 && (text[0] == '{' && text[end - 1] == '}' || text[0] == '[' && text[end - 1] == ']'))
                                        {
                                            try //try is just precaution to ensure we don't fail request as we cannot be sure it is valid json
                                            {
                                                result.data = new JsonParser(JSDefaultEngine.Engine).Parse(text);
                                            }
                                            catch { }
                                        }                                    
                                    }
                                    else if (responseType == "xml")
                                    {
                                        // Malformed XML throws here after result exists, so the
                                        // script error includes the response.
                                        XDocument doc = XDocument.Parse((string)result.data);
                                        result.data = XmlToDynamic.Convert(doc.Root);
                                    }
                                    break;

                                //Not Supported in .Net
                                case "blob":
                                case "document":
                                case "stream":
                                    // These throw after status and headers are captured, so the
                                    // error still carries them.
                                    throw new NotSupportedException("Provided 'responseType' is not supported");
                            }
                            // Checked only after the body is read, so an error status such as 404
                            // reaches the script as an error whose response holds status, headers
                            // and body.
                            response.EnsureSuccessStatusCode();
                            return result;
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // A cancellation from the timeout becomes TimeoutException, which the
                        // outer catch wraps for the script; one from the plugin token propagates
                        // unchanged.
                        if (timeoutSource.TimedOut)
                            throw new TimeoutException();
                        throw;
                    }
                }
                finally
                {
                    // Disposing the request also releases its content, on both success and
                    // failure.
                    msg.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Cancellation passes through unwrapped; every other exception becomes a
                // JavaScriptException whose value is a plain script object.
                if (ex is TaskCanceledException)
                    throw;
                var errInfo = new ObjectInstance(JSDefaultEngine.Engine);
                errInfo.Extensible = true;
                errInfo.Put("message", ex.Message, false);
                if (result != null)
                {
                    // The response is attached only once result was created, that is after headers
                    // arrived.
                    errInfo.Put("response", JsValue.FromObject(JSDefaultEngine.Engine, result), false);
                }
                throw new JavaScriptException(errInfo);
            }
            finally
            {
                // timeoutSource is still null when the failure happened before the URI was built.
                timeoutSource?.Dispose();
            }
        }        
    }   
}
