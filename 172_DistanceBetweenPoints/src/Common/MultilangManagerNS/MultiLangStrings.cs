namespace DistanceBetweenPoints.Common.MultilangManagerNS;

/// <summary>
/// The texts that the measuring names its transactions with: the language manager's (Localizer)
/// text, or the key itself where it has none.
/// </summary>
public static class MultiLangStrings
{
    public static string GetLanguageManagerValue(MultiLangKey multiLangKey)
    {
        string text = Localizer.Translate2(multiLangKey);
        if (!string.IsNullOrWhiteSpace(text))
        {
            return text;
        }
        return multiLangKey.ToString();
    }
}
