using System.Collections.Generic;
using CurveDrawerNS.Entities.MultilangManagerNS;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// A table of the interface texts: the text of each key, or the key's name for a key the table
/// lacks.
/// </summary>
internal abstract class LanguageTableBase
{
    protected abstract IDictionary<MultiLangKey, string> Texts { get; }

    public string GetTranslation(MultiLangKey key) => Texts.TryGetValue(key, out var text) ? text : key.ToString();
}
