/// <summary>
/// Data cable connections at the six faces of a buildable; bit i of a building's connector flags
/// stands for direction i, and MAX is the number of directions.
/// </summary>
public static class DataSystemConnection
{
	public enum ConnectDir : byte
	{
		PosX,
		NegX,
		PosY,
		NegY,
		PosZ,
		NegZ,
		MAX
	}
}
