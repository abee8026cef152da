internal static partial class LocalizationStrings
{
	public static MultiLan Localization;

	/// <summary>
	/// Both names are fetched from StringLookup once, when the class initializes.
	/// </summary>
	private static string folderName = StringLookup.GetString(98262308);

	private static string fileName = StringLookup.GetString(98262315);
}
