namespace AlveMex.Communication
{
	/// <summary>
	/// A person reports its location like a device tracker does.
	/// </summary>
	internal sealed class HAPersonEntity : HADeviceTrackerEntity
	{
		public HAPersonEntity(string entityId) : base(entityId) { }
	}
}
