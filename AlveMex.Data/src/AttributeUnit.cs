/*
 * Holds the two temperature unit symbols, Fahrenheit and Celsius.
 */
namespace AlveMex.Data
{
    public class AttributeUnit
    {

        #region ClassMembers

		
		public const string F = "°F";
		
		
		public const string C = "°C";

        #endregion
    }
}
