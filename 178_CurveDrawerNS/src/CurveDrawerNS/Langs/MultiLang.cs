using CurveDrawerNS.Entities.MultilangManagerNS;

namespace CurveDrawerNS.Langs;

/// <summary>
/// The drawer's interface texts by key, for its own code and for the tools that host it.
/// </summary>
public static class MultiLang
{
    public static string GetMsg(MultiLangKey key) => ServiceLocator.Get<IMultiLangTranslator>().Translate2(key);
}
