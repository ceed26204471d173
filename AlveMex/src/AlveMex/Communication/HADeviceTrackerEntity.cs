namespace AlveMex.Communication
{
	/// <summary>
	/// Read only. The location is the entity's state: "home", "not_home" or the name of a zone;
	/// latitude, longitude and gps_accuracy are plain attributes.
	/// </summary>
	internal class HADeviceTrackerEntity : HAEntity
	{
		public HADeviceTrackerEntity(string entityId) : base(entityId) { }

		protected override bool TryGetCustomAttribute(string attribute, out object value)
		{
			value = attribute == "location" ? State : null;
			return attribute == "location";
		}
	}
}
