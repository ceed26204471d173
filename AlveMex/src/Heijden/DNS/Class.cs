namespace Heijden.DNS
{
	/// <summary>
	/// Class enumerates the defined classes.
	/// </summary>
	internal enum Class : ushort
	{
		/// <summary>
		/// The Internet.
		/// </summary>
		IN=1,

		/// <summary>
		/// Chaos
		/// </summary>
		CS=2,

		/// <summary>
		/// Chaosnet 
		/// </summary>
		CH=3,

		/// <summary>
		/// Hesiod 
		/// </summary>
		HS=4
	}
}
