// Alignment (party) names.
public static class AlignmentUtil
{
	// The localized name of an alignment id such as "liberal" (key "alignment_name_<id>").
	public static string GetLocalizedAlignmentName(string alignment)
	{
		return LocalizationManager.instance.GetText("alignment_name_" + alignment);
	}
}
