/*
 * Two attribute types that only hold settings; nothing in them acts on the values. The first may
 * appear once per assembly and takes its private flag in the constructor; the second may be
 * applied many times to almost any code element.
 */
namespace System.Reflection
{
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
	internal sealed class ObfuscateAssemblyAttribute : Attribute
	{
		private bool m_assemblyIsPrivate;
		private bool m_stripAfterObfuscation;

		public ObfuscateAssemblyAttribute(bool assemblyIsPrivate)
		{
			m_assemblyIsPrivate = assemblyIsPrivate;
			// The strip flag starts true and changes only through its setter.
			m_stripAfterObfuscation = true;
		}

		public bool AssemblyIsPrivate {
			get {
				return m_assemblyIsPrivate;
			}
		}

		public bool StripAfterObfuscation {
			get {
				return m_stripAfterObfuscation;
			}
			set {
				m_stripAfterObfuscation = value;
			}
		}
	}

	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum |
		AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
		AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate,
		AllowMultiple = true, Inherited = false)]
	internal sealed class ObfuscationAttribute : Attribute
	{
		private bool m_applyToMembers;
		private bool m_exclude;
		private string m_feature;
		private bool m_stripAfterObfuscation;

		public ObfuscationAttribute()
		{
			// Unless setters are used, ApplyToMembers, Exclude and the strip flag are true and
			// Feature is "all"; each can be changed after construction.
			m_applyToMembers = true;
			m_exclude = true;
			m_feature = "all";
			m_stripAfterObfuscation = true;
		}

		public bool ApplyToMembers {
			get {
				return m_applyToMembers;
			}
			set {
				m_applyToMembers = value;
			}
		}

		public bool Exclude {
			get {
				return m_exclude;
			}
			set {
				m_exclude = value;
			}
		}

		public string Feature {
			get {
				return m_feature;
			}
			set {
				m_feature = value;
			}
		}

		public bool StripAfterObfuscation {
			get {
				return m_stripAfterObfuscation;
			}
			set {
				m_stripAfterObfuscation = value;
			}
		}
	}
}
