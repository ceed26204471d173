namespace AlveMex.Communication
{
	/// <summary>
	/// Air quality is read only: air_quality_index, carbon_dioxide and carbon_monoxide are plain
	/// entity attributes.
	/// </summary>
	internal sealed class HAAirQualityEntity : HAEntity
	{
		public HAAirQualityEntity(string entityId) : base(entityId) { }
	}
}
