/*
 * Wraps one text line that describes a device. It keeps the raw line, a payload with its marker
 * characters trimmed, and a string-keyed value map that callers fill through the indexer. Kind and
 * name are read from the "type" and "name" keys, and IsRadio tests whether the kind text contains
 * the tuner label.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class DeviceRecord
{
    private String _rawLine;
    private String _payload;
    private Dictionary<String, String> _values;

    /// <summary>
    /// The payload drops one leading 'S', one leading '[' and one trailing ']' character, e.g. "S[abc]" gives
    /// "abc".
    /// </summary>
    public DeviceRecord(String line)
    {
         _values = new Dictionary<string, string>();

        SetRawLine(line);
        // A null line throws at the first StartsWith call.
        String payload = line;
        if (payload.StartsWith("S", StringComparison.Ordinal)) payload = payload.Substring(1);
        if (payload.StartsWith("[", StringComparison.Ordinal)) payload = payload.Substring(1);
        if (payload.EndsWith("]", StringComparison.Ordinal)) payload = payload.Substring(0, payload.Length - 1);
        SetPayload(payload);
    }
    public String GetRawLine()
    {
        return this._rawLine;
    }
    private void SetRawLine(String line)
    {
        this._rawLine = line;
    }
    public String GetPayload()
    {
        return this._payload;
    }
    private void SetPayload(String payload)
    {
        this._payload = payload;
    }
    public String[] GetKeys()
    {
        return this._values.Keys.ToArray();
    }
    public Boolean IsRadio()
    {
        // The null check stops Contains from throwing when no "type" value was set.
        if (this.GetKind() != null && this.GetKind().Contains("AM/FM Tuner"))
        {
            return true;
        }
        return false;
    }
    public String GetKind()
    {
        return this["type"];
    }
    public String GetName()
    {
        return this["name"];
    }
    public String this[String key]
    {
        get
        {
            // Reading an unknown key adds it with a null value, so GetKeys also lists keys that
            // were only read and never set.
            if (this._values.ContainsKey(key) == false)
            {
                this._values.Add(key, null);
            }
            return this._values[key];
        }
        set
        {
            // The setter adds a new key or replaces the existing value, so it never throws on a
            // duplicate key.
            if (this._values.ContainsKey(key) == false)
            {
                this._values.Add(key, value);
                return;
            }
            this._values[key] = value;
        }
    }
}
