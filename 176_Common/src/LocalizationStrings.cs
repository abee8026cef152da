/// <summary>
/// Holds the shared MultiLan instance and the language database paths.
/// </summary>
static class LocalizationStrings
{
    public static MultiLan Localization;

    private static string mainDir = "/ДисперсияПлагины";

    private static string langDbPath = "/ДисперсияПлагины/LangManager/LangDB.xlsx";
}
