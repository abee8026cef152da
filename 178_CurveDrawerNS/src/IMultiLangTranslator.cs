using CurveDrawerNS.Entities.MultilangManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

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
