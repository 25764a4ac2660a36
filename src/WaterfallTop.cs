/// <summary>
/// Grid position of a waterfall top, plus a flags byte and one bool per horizontal side.
/// </summary>
internal struct WaterfallTop
{
	public int x;
	public int y;
	public int z;

	public byte flags;
	
	public bool hasXPos;
	public bool hasXNeg;
	public bool hasZPos;
	public bool hasZNeg;
}
