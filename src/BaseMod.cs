public static class BaseMod
{
	/// <summary>
	/// The most workshop items one Steam details query returns (one result page).
	/// </summary>
	public const int MAX_WORKSHOP_ITEMS = 50;
}
