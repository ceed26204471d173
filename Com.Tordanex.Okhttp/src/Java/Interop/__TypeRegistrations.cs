/*
 * Registers Java-to-managed type mappings with the runtime; this assembly registers none, and
 * Lookup turns a mapped type name into a Type.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (new string [] {}, new global::System.Converter <string, global::System.Type> [] {});
		}

		static global::System.Type Lookup (string[] mappings, string javaType)
		{
			string type = TypeManager.LookupTypeMapping (mappings, javaType);
			// Returns null when no mapping is found; otherwise it resolves the mapped name with
			// Type.GetType, which can also give null.
			return type == null ? null : global::System.Type.GetType (type);
		}
	}
}
