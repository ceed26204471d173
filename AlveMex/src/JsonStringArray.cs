/*
 * Decompresses embedded text, parses it as a JSON array, and returns its elements as strings.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

static class JsonStringArray {
	public static IEnumerable<string> ReadStrings () {
		// Parsing runs at call time, while each element's cast waits for enumeration.
		return JArray.Parse (TextCompression.Decompress ("")).Select (_ => (string)_);
	}
}
