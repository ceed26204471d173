/*
 * Caches controller-wide attributes from System notifications as strings keyed by attribute name;
 * the controller holds a single instance named "System".
 */
using System.Collections.Generic;
using System.Linq;

namespace AlveMex.Communication
{
    class RussoundSystem
    {
        Dictionary<string, string> _keys;

        public string Identifier { get; private set; }

        public RussoundSystem(string identifier)
        {
            Identifier = identifier;
            _keys = new Dictionary<string, string>();
        }

        public string Name { get { return this["name"]; } }

        public string this[string key]
        {
            get 
            {
                // Reading a missing key stores it with null, so reads as well as writes add names
                // to GetAttributes.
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

        public string[] GetAttributes()
        {
            return _keys.Keys.ToArray();
        }
    }
}
