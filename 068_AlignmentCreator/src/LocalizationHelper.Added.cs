namespace AlignmentCreator; // the tool's own classes: other parts hold global classes of the same name

/// <summary>
/// The translation calls of the tool's windows and modes, handed on to 158's Localizer (the same
/// helper under another name): Translate() loads the translation file, each other call returns the
/// text of its key.
/// </summary>
internal static partial class LocalizationHelper
{
    public static void Translate()
    {
        Localizer.LoadTranslator();
        MultiLanguage = Localizer.Translator;
    }

    public static string Translate(string key) => Localizer.GetLocalizedText(key);

    public static string TranslateString(string key) => Localizer.GetLocalizedText(key);

    public static string GetString(string key) => Localizer.GetLocalizedText(key);

    public static string GetStringValue(string key) => Localizer.GetLocalizedText(key);

    public static string GetText(string key) => Localizer.GetLocalizedText(key);

    public static string GetUserMessageByKey(string key) => Localizer.GetLocalizedText(key);

    public static string bfz(string key) => Localizer.GetLocalizedText(key);
}
