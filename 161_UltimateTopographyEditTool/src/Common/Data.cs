using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common;
public static class Data
{
    /// <summary>
    /// Transaction name comes from the multilanguage manager, so it follows the active language.
    /// </summary>
    public static string GetMainTransactionName()
    {
        return IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.MainTransactionName);
    }
}
