/// <summary>
/// A column at x and z, with the y range from yBot to yTop to clear.
/// </summary>
internal struct WaterfallSectionToClear
{
	 public int x;
	 public int z;
	 public int yTop;
	 public int yBot;
}
