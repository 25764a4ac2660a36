public static class ConstructionDronePort
{
	/// <summary>
	/// The flag bits of ConstructionDronePortPollingUpdateData.flags, as the native library reports
	/// them.
	/// </summary>
	[System.Flags]
	public enum StateFlags : byte
	{
		hasTakeOffPath = 1 << 0,
	}
}
