using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Xml.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal static class StringExtensions2
{
    public static void SplitAtFirst(this string s, out string val1, out string val2, char c)
    {
        int indexOf = s.IndexOf(c);
        if (indexOf > -1)
        {
            val1 = s.Substring(0, indexOf);
            val2 = s.Substring(indexOf + 1);
        }
        else
        {
            val1 = s;
            val2 = null;
        }
    }

    public static T XMLStringToModel<T>(this string s)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using (StringReader reader = new StringReader(s))
        {
            return (T)serializer.Deserialize(reader);
        }
    }

    public static string CompressToBase64(this string s)
    {
        using (var msi = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(s)))
        using (var mso = new MemoryStream())
        {
            using (var gs = new System.IO.Compression.DeflateStream(mso, CompressionMode.Compress))
            {
                msi.CopyTo(gs);
            }

            return Convert.ToBase64String(mso.ToArray());
        }
    }

    public static async Task<string> DecompressFromBase64Async(this string s)
    {
        var bytes = Convert.FromBase64String(s);

        using (var msi = new MemoryStream(bytes))
        using (var mso = new MemoryStream())
        {
            using (var gs = new DeflateStream(msi, CompressionMode.Decompress))
            {
                await gs.CopyToAsync(mso);
            }

            byte[] buffer = mso.ToArray();
            return System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Length);
        }
    }

    internal static JContainer ParseJsonContainer(this string sJSON)
    {
        sJSON = sJSON.Trim();

        if ((sJSON.StartsWith("{") && sJSON.EndsWith("}")) ||
             (sJSON.StartsWith("[") && sJSON.EndsWith("]")))
        {
            try
            {
                return (JContainer)JToken.Parse(sJSON);
            }
            catch
            {
                return null;
            }
        }

        return null;
    }

    internal static bool IsDecimal(this string str)
    {
        decimal num;
        return decimal.TryParse(str, out num);
    }

    internal static string[] MatchValues(this string s, string pattern)
    {
        return Regex.Matches(s, pattern).Cast<Match>().Select(m => m.Value).ToArray();
    }

    internal static int[] IndexesOf(this string s, string searchTerm)
    {
        IList<int> indexes = new List<int>();

        // Scan through the string 
        // and save each found location 
        int foundIndex = -1;
        while (true)
        {
            // Look one more time 
            foundIndex = s.IndexOf(searchTerm, foundIndex + 1);
            if (foundIndex == -1)
            {
                break;
            }
            indexes.Add(foundIndex);
        }

        return indexes.ToArray();
    }

    internal static string ToSentenceCase(this string s)
    {
        // add space before upper case characters
        string result = s.SplitCamelCase(true);
        if (result.Length == 0)
            return result;

        // upper case first character, lower case others
        result = char.ToUpper(result[0]) + result.ToLower().Substring(1);

        return result;
    }

    internal static string SplitCamelCase(this string s, bool switchHandlingCapitalAtEnd)
    {
        if (String.IsNullOrWhiteSpace(s))
            return String.Empty;

        // builder contains original string with added space before 
        // each uppercase character (except the first one) 
        StringBuilder builder = new StringBuilder(s.Length * 2);
        builder.Append(s[0]);
        for (int i = 1; i < s.Length; i++)
        {
            if (char.IsUpper(s[i]))
            {
                if (s[i - 1] != ' ' && !char.IsUpper(s[i - 1]))
                {
                    builder.Append(' ');
                }
                else if (switchHandlingCapitalAtEnd
                    && (s[i - 1] != ' ' && char.IsUpper(s[i - 1]) && i < s.Length - 1 && !char.IsUpper(s[i + 1])))
                {
                    builder.Append(' ');
                }
            }
            builder.Append(s[i]);
        }

        return builder.ToString();
    }

    internal static string Sha1Hex(this string s)
    {
        return ComputeHashHex(SHA1.Create(), s);
    }

    internal static string Md5Hex(this string s)
    {
        return ComputeHashHex(MD5.Create(), s);
    }

    internal static string ComputeHashHex(HashAlgorithm hashAlgorithm, string s)
    {
        byte[] value = System.Text.Encoding.UTF8.GetBytes(s);

        byte[] hash = hashAlgorithm.ComputeHash(value);

        StringBuilder builder = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            builder.Append(hash[i].ToString("X2"));
        }
        return builder.ToString().ToLower();
    }

    /// <summary>
    /// Replace variables in a string with their values.
    /// If we encounter an unknown variable name, then an exception is thrown.
    /// 
    /// If we are evaluating the string as part of raising an Alert action 
    /// then the name of the variable being changed is provided as the second 
    /// parameter and the new value the third. In these cases, we must use the 
    /// VariableNewValue, rather than the current VariableValue to ensure that the 
    /// Alert is sent to clients with the new VariableValue.
    /// </summary>
    public static string ReplaceAlveMexVariables(this string format, string variableNameBeingChanged, string variableValueBeingSet)
    {
        // Only do this if the string is not null and not empty...
        if (!string.IsNullOrEmpty(format))
        {
            if (variableValueBeingSet == null)
            {
                variableValueBeingSet = string.Empty;
            }

            // match the old style variables first... ALVEMEX_VARIABLEVALUE
            if (format.Contains("ALVEMEX_VARIABLEVALUE"))
            {
                format = format.Replace("ALVEMEX_VARIABLEVALUE", variableValueBeingSet);
            }

            // match the newer custom variables $AlveMex.VariableName then optionally replaced with $AlveMex.VariableName.(Value|RequestedValue)
            if (format.Contains("$AlveMex."))
            {
                //find all instances of $AlveMex.OnOff.Value or $AlveMex.OnOff.RequestedValue
                foreach (string sVariableName in format.MatchValues(@"[$]AlveMex[.].*?[.](Value|RequestedValue)"))
                {
                    // strip the known parts of the string, parse the variable name and get the value/requested value, then replace in the original string
                    string variablePropertyName, variablePropertyValue;
                    if (sVariableName.EndsWith(".RequestedValue"))
                    {
                        variablePropertyName = sVariableName.Substring(12, sVariableName.Length - 12 - 15);
                        if (variablePropertyName == variableNameBeingChanged)
                        {
                            variablePropertyValue = variableValueBeingSet;
                        }
                        else
                        {
                            variablePropertyValue = string.Empty;
                        }
                    }
                    else if (sVariableName.EndsWith(".Value"))
                    {
                        variablePropertyName = sVariableName.Substring(12, sVariableName.Length - 12 - 6);
                        variablePropertyValue = DeviceHub.GetInstance().GetVariableText(variablePropertyName);
                    }
                    else
                    {
                        throw new Exception(string.Format("Invalid variable property '{0}'", sVariableName));
                    }

                    if (!DeviceHub.GetInstance().HasVariable(variablePropertyName))
                    {
                        throw new Exception(string.Format("Invalid variable name '{0}'", variablePropertyName));
                    }

                    format = format.Replace(sVariableName, variablePropertyValue);
                }
            }
        }
        return format;
    }

    /// <summary>
    /// Calculate the custom variables used by the passed string
    /// </summary>
    public static string[] GetAlveMexVariableNames(this string format)
    {
        List<string> variablesList = new List<string>();

        // Only do this if the string is not null and not empty...
        if (!string.IsNullOrEmpty(format))
        {
            // match the newer custom variables $AlveMex.VariableName then optionally replaced with $AlveMex.VariableName.(Value|RequestedValue)
            if (format.Contains("$AlveMex."))
            {
                //find all instances of $AlveMex.OnOff.Value or $AlveMex.OnOff.RequestedValue
                foreach (string sVariableName in format.MatchValues(@"[$]AlveMex[.].*?[.](Value|RequestedValue)"))
                {
                    // strip the known parts of the string, parse the variable name and add to the list
                    string variablePropertyName;
                    if (sVariableName.EndsWith(".RequestedValue"))
                    {
                        variablePropertyName = sVariableName.Substring(12, sVariableName.Length - 12 - 15);
                    }
                    else if (sVariableName.EndsWith(".Value"))
                    {
                        variablePropertyName = sVariableName.Substring(12, sVariableName.Length - 12 - 6);
                    }
                    else
                    {
                        throw new Exception(string.Format("Invalid variable property '{0}'", sVariableName));
                    }

                    if (!DeviceHub.GetInstance().HasVariable(variablePropertyName))
                    {
                        throw new Exception(string.Format("Invalid variable name '{0}'", variablePropertyName));
                    }

                    variablesList.Add(variablePropertyName);
                }
            }
        }
        return variablesList.Distinct().ToArray();
    }

}
