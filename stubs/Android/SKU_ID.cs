// Stands in for the product ids of the phone build's Google Play billing catalogue.
public static class SKU_ID
{
	public const string double2_99 = "double2_99";
	public const string golds1_99 = "golds1_99";
	public const string golds4_99 = "golds4_99";
	public const string golds9_99 = "golds9_99";
	public const string golds19_99 = "golds19_99";
	public const string golds49_99 = "golds49_99";
	public const string golds99_99 = "golds99_99";
	public const string cube1_99 = "cube1_99";
	public const string cube2_99 = "cube2_99";
	public const string cube4_99 = "cube4_99";
	public const string unlock_all_levels = "unlock_all_levels";
}
