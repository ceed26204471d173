namespace AlveMex.Objects
{
	class SchedulePeriod
	{
		public string Name { get; set; } 
		/// <summary>
		/// Minutes after the start of the week at which this period begins.
		/// </summary>
		public int MOffset { get; set; }
		public object Tag { get; set; }
	}
}
