/*
 * Builds the HTTPS URI for a PubNub subscribe request across several channels.
 * BuildMultiChannelSubscribeRequest lays out the path nodes v2/subscribe/{subscribe
 * key}/{channels}/0 and a tt timetoken parameter. BuildQueryString merges that parameter with the
 * uuid and pnsdk values from GenerateCommonQueryParams and sorts the result by key.
 * BuildRestApiRequest then joins the origin, the encoded path nodes and the query string into a
 * Uri.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PubnubApi;

namespace AlveMex.Net.Pubnub
{
    class PubnubUriHelper
    {
        public const string SdkVersion = "PubNubCSharp4.0.32.0";
        public static Uri BuildMultiChannelSubscribeRequest(PNConfiguration pubnubConfig, string[] channels, long timetoken)
        {
            var type = PubnubApi.PNOperationType.PNSubscribeOperation;
            // Channels are sorted before joining, so the same set in any order gives the same URI:
            // {"b","a"} becomes "a,b". An empty array becomes "," as the channel node.
            var channel = (channels.Length > 0) ? string.Join(",", channels.OrderBy(x => x).ToArray()) : ",";

            // build REST API path
            var urlComponents = new List<string>();
            urlComponents.Add("v2");
            urlComponents.Add("subscribe");
            urlComponents.Add(pubnubConfig.SubscribeKey);
            urlComponents.Add(channel);
            urlComponents.Add("0");
            
            // build query string path
            var requestQueryStringParams = new Dictionary<string, string>();
            if (!requestQueryStringParams.ContainsKey("tt"))
            {
                requestQueryStringParams.Add("tt", timetoken.ToString());
            }

            string jsonString = BuildQueryString(pubnubConfig, type, urlComponents, requestQueryStringParams);
                string requestQueryString = string.Format("?{0}", jsonString);           

            return BuildRestApiRequest(pubnubConfig, urlComponents, type, requestQueryString);
        }

        static Uri BuildRestApiRequest(PNConfiguration pubnubConfig, List<string> urlComponents, PubnubApi.PNOperationType type, string queryString)
        {
            var restApiUrl = new StringBuilder();
            restApiUrl.Append("https://");
            restApiUrl.Append(pubnubConfig.Origin);

            // build URL components
            for (var i = 0; i < urlComponents.Count; ++i)
            {
                restApiUrl.Append("/");

                // split into path and query nodes as there are different encodings
                if (type == PubnubApi.PNOperationType.PNPublishOperation && i == urlComponents.Count - 1)
                {
                    restApiUrl.Append(PubnubApi.UriUtil.EncodeUriComponent(false, urlComponents[i], type, false, true, false));
                }
                else
                {
                    restApiUrl.Append(PubnubApi.UriUtil.EncodeUriComponent(false, urlComponents[i], type, true, false, false));
                }
            }
            restApiUrl.Append(queryString);
            
            // The Uri constructor throws UriFormatException if the assembled text is not a valid
            // absolute URI, for example when Origin does not hold a usable host.
            return new Uri(restApiUrl.ToString());
        }

        static string BuildQueryString(PNConfiguration pubnubConfig, PubnubApi.PNOperationType type, List<string> urlComponentList, Dictionary<string, string> queryStringParamDic)
        {
            string queryString = "";
            try
            {
                Dictionary<string, string> queryParams = new Dictionary<string, string>();
                if (queryStringParamDic != null)
                {
                    queryParams = queryStringParamDic;
                }

                // The common parameters come first in the Concat, so on a key clash GroupBy plus
                // First keeps the common value over the caller's.
                Dictionary<string, string> sortedQueryParams = new Dictionary<string, string>(GenerateCommonQueryParams(pubnubConfig, type).Concat(queryParams).GroupBy(item => item.Key).ToDictionary(item => item.Key, item => item.First().Value));

                // The keys sort as pnsdk, tt, uuid, giving "pnsdk=…&tt=…&uuid=…". Values are
                // written as given, so any encoding must already be done, as
                // GenerateCommonQueryParams does.
                queryString = String.Join("&", sortedQueryParams.OrderBy(kvp => kvp.Key).Select(kvp => string.Format("{0}={1}", kvp.Key, kvp.Value)).ToArray());
            }
            catch (Exception)
            {

            }
            return queryString;
        }

        static Dictionary<string, string> GenerateCommonQueryParams(PNConfiguration pubnubConfig, PubnubApi.PNOperationType type)
        {
            return new Dictionary<string, string>
            {
                { "uuid", PubnubApi.UriUtil.EncodeUriComponent(false, pubnubConfig.Uuid, PubnubApi.PNOperationType.PNSubscribeOperation, false, false, true) },
                { "pnsdk", PubnubApi.UriUtil.EncodeUriComponent(false, PubnubUriHelper.SdkVersion, PubnubApi.PNOperationType.PNSubscribeOperation, false, false, true) }
            };
        }
    }
}
