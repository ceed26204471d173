/*
 * Caches the string attributes reported for one source under their key names and derives the
 * source number from its identifier. The controller writes notification values through the indexer
 * and reads the type to tell tuners apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlveMex.Communication
{
    class RussoundSource
    {
        Dictionary<string, string> _keys;

        public string Identifier { get; private set; }
        public string Number { get; private set; }

        public RussoundSource(string identifier)
        {
            _keys = new Dictionary<string, string>();

            Identifier = identifier;
            Number = identifier;
            // Strips a leading "S", a leading "[" and a trailing "]", in that order, so "S[3]"
            // gives Number "3"; the controller compares this with a zone's currentSource.
            if (Number.StartsWith("S", StringComparison.Ordinal)) Number = Number.Substring(1);
            if (Number.StartsWith("[", StringComparison.Ordinal)) Number = Number.Substring(1);
            if (Number.EndsWith("]", StringComparison.Ordinal)) Number = Number.Substring(0, Number.Length - 1);
        }

        public string[] GetAttributes()
        {
            return _keys.Keys.ToArray();
        }

        public bool IsAmFmTuner()
        {
            // Case-sensitive substring test on the reported type; a source whose type has not been
            // reported is not a tuner.
            if (SourceType != null && SourceType.Contains("AM/FM Tuner"))
                return true;
            return false;
        }

        public string SourceType { get { return this["type"]; } }
        public string Name { get { return this["name"]; } }

        public string this[string key]
        {
            get 
            {
                // Reading a missing key records it with a null value, so it then appears in
                // GetAttributes.
                if (!_keys.ContainsKey(key))
                    _keys.Add(key, null);
                return _keys[key];
            }
            set 
            {
                if (!_keys.ContainsKey(key))
                {
                    _keys.Add(key, value);
                    return;
                }

                _keys[key] = value;
            }
        }
    }
}
