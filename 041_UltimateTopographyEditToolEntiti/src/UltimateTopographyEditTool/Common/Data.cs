/*
 * Gets the localized name for the main transaction from the container-resolved multilanguage
 * manager.
 */
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Common;

public static class Data
{
    public static string GetMainTransactionName()
    {
        return IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.Main_TransactionName);
    }
}
