/*
 * Holds a zone's attributes as a string-to-string map keyed by attribute name, read and written
 * through the indexer; Name reads the "name" entry and GetAttributes lists every key seen so far.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlveMex.Communication
{
    internal class RussoundZone
    {
        private Dictionary<string, string> _keys;

        public string Identifier { get; private set; }

		public RussoundZone(string identifier)
        {
			Identifier = identifier;
			_keys = new Dictionary<string, string>();
        }

		public string Name { get { return this["name"]; } }

        public string this[string key]
        {
            get
            {
                // Reading an unknown key inserts it with a null value, so plain reads also add
                // keys that GetAttributes later returns.
                if (!_keys.ContainsKey(key))
                    _keys.Add(key, null);
                return _keys[key];
            }
            set
            {
                if (!_keys.ContainsKey(key))
                    _keys.Add(key, value);
                else
                    _keys[key] = value;
            }
        }

        public string[] GetAttributes()
        {
			var keys = _keys.Keys;
			return keys.ToArray();
        }
    }
}
