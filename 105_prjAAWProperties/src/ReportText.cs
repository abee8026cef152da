/// <summary>
/// The wall path tool's names of its language folder, file and environment variable, which the first
/// commit does not hold: each text is its key.
/// </summary>
internal static class ReportText
{
    public static string AAWFolder => "AAWFolder";
    public static string LangAAW => "LangAAW";
    public static string LanguageFile => "LanguageFile";
    public static string LanguageName => "LanguageName";
}
