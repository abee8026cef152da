using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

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
