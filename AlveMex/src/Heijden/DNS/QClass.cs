namespace Heijden.DNS
{
	/// <summary>
	/// QClass is an enumeration which enumerates the QClasses.
	/// </summary>
	internal enum QClass : ushort
	{
		/// <summary>
		/// most QTypes are in the IN Class
		/// </summary>
		IN=Class.IN,
		
		/// <summary>
		/// Values are tied to Class so that QClass and Class stay numerically identical and can be
		/// cast between.
		/// </summary>
		CS=Class.CS,
		
		CH=Class.CH,
		
		HS=Class.HS,
		
		/// <summary>
		/// the ANY(*) Class, used for ANY(*) queries
		/// </summary>
		ANY=255
	}
}
