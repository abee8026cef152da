/*
 * Labels for the two special combo entries, both empty until assigned.
 */
namespace GroupedCmbForRevitFamilies;

public static class StaticForMultilang
{
	public static string NoneComboItem = string.Empty;

	public static string VariousComboItem = string.Empty;
}
