namespace DWGR
{
    /// <summary>
    /// The import command's texts (its messages, the pick prompt and the transaction group's name),
    /// translated through the tool's language file; a text the file lacks comes back as its key.
    /// </summary>
    internal static class LocalizedStrings
    {
        internal static string GetLocalizedString1() => DictionaryDWGR.multiLan.Translate("LocalizedString1");

        internal static string GetLocalizedString3() => DictionaryDWGR.multiLan.Translate("LocalizedString3");

        internal static string GetLocalizedString5() => DictionaryDWGR.multiLan.Translate("LocalizedString5");

        internal static string GetLocalizedString6() => DictionaryDWGR.multiLan.Translate("LocalizedString6");

        internal static string GetLocalizedString7() => DictionaryDWGR.multiLan.Translate("LocalizedString7");
    }
}
