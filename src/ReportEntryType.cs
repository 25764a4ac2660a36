/// <summary>
/// EntryTypeCount comes after the two real entries, so its value of 2 equals their count.
/// </summary>
public enum ReportEntryType
{
	Initial,
	Archive,
	EntryTypeCount
}
