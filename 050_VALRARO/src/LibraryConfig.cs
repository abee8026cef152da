internal static partial class LibraryConfig
{
    /// <summary>
    /// This path starts as null, unlike the site value, which starts as an empty string.
    /// </summary>
    private static string txtReferenceSheetPath;
    private static string txtReferenceSheetSite = string.Empty;
    private static string parentLibName;

    /// <summary>
    /// The library file of the program that opens the window.
    /// </summary>
    public static void SetParentLibName(string name)
    {
        parentLibName = name;
    }
}
