/*
 * Reads the media type and multipart boundary from content headers. It prefers the parsed
 * ContentType header; failing that, it searches the raw headers for a "content-type" entry and
 * splits it on ';' into the type and key=value parameters. It returns false, with both outputs
 * null, when no type can be found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace AlveMex.Net.Http
{
    static class HttpContentHeadersExtensions
    {
        public static bool TryGetMediaType(this HttpContentHeaders headers, out string mediaType, out string boundary)
        {
            var mediaHeader = headers?.ContentType;

            if(mediaHeader != null)
            {
                mediaType = mediaHeader.MediaType?.ToLower().Trim();
                // Boundary is null when no parameter is named exactly "boundary", yet the method
                // still returns true.
                boundary = mediaHeader.Parameters?.Where(x => x.Name == "boundary")?.FirstOrDefault()?.Value;

                return true;
            }

            // When no key matches, FirstOrDefault yields a default pair whose Value is null, so
            // the raw branch is skipped.
            var rawHeader = headers?.Where(x => x.Key.ToLower() == "content-type").FirstOrDefault().Value;

            if(rawHeader != null)
            {
                var mediaSplit = rawHeader.Where(x => !string.IsNullOrEmpty(x)).SelectMany(y => y.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();

                // A bare type with no parameters, such as "text/plain", gives one segment and
                // falls to the false branch. For example, "multipart/mixed; boundary=abc" splits
                // into "multipart/mixed" and " boundary=abc", giving the boundary "abc".
                if(mediaSplit.Length > 1)
                {
                    mediaType = mediaSplit[0];
                    var headerParams = mediaSplit.Skip(1);
                    var keyDeconstructDict = new Dictionary<string, string>();                    

                    foreach(var headerParam in headerParams)
                    {
                        int delimiterPos = headerParam.IndexOf('=');

                        if(delimiterPos >= 0)
                        {
                            string key = headerParam.Substring(0, delimiterPos).Trim();
                            string val = headerParam.Substring(delimiterPos + 1, headerParam.Length - (delimiterPos + 1)).Trim();

                            // A repeated key keeps its last value.
                            keyDeconstructDict[key] = val;
                        }
                    }

                    keyDeconstructDict.TryGetValue("boundary", out boundary);

                    return true;
                }
                else
                {
                    mediaType = null;
                    boundary = null;

                    return false;
                }
            }

            mediaType = null;
            boundary = null;

            return false;
        }
    }
}
