/*
 * Holds a named block of text and parses it on demand into a map from code name to code text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class GlobalCacheCodeSet
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlElement]
        public string Value { get; set; }

        /// <summary>
        /// Each line is split at its first comma, so "a,b,c" gives key "a" and value "b,c"; lines
        /// without a comma are skipped.
        /// </summary>
        public Dictionary<string, string> GetCodes()
        {
            // A null Value yields null rather than an empty map.
            if (Value != null)
            {
                Dictionary<string, string> codes = new Dictionary<string, string>();

                // Outer whitespace is trimmed first, and CRLF, CR or LF each end a line.
                foreach (var line in Regex.Split(Value.Trim(), "\r\n|\r|\n"))
                {
                    int index = line.IndexOf(',');

                    if (index != -1)
                    {
                        string key = line.Substring(0, index);
                        // On a duplicate key the first line wins and later ones are ignored.
                        if (key != null && !codes.ContainsKey(key))
                        {
                            string value = line.Substring(index + 1);

                            codes.Add(key, value);
                        }
                    }
                }

                return codes;
            }

            return null;
        }
    }
}
