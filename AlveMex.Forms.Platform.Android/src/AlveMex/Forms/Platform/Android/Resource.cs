/*
 * Declares a nested Style class, with missing-XML-documentation warnings suppressed.
 */
#pragma warning disable 1591

namespace AlveMex.Forms.Platform.Android {

	public partial class Resource {

		public partial class Style {
			
			/// <summary>
			/// The private constructor blocks creating instances from outside.
			/// </summary>
			private Style() {
			}
}

	}
}
#pragma warning restore 1591
