using CurveDrawerNS.Entities.MultilangManagerNS;

/// <summary>
/// Translates interface keys into the current language.
/// </summary>
internal interface IMultiLangTranslator
{
    /// <summary>
    /// Returns the text for one key.
    /// </summary>
    string Translate2(MultiLangKey key);
}
