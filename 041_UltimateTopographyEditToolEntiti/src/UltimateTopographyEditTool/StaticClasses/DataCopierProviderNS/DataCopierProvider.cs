/*
 * Resolves the registered IDataCopier from the main IoC container and hands it back through a
 * static call.
 */
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.StaticClasses.DataCopierProviderNS;

public class DataCopierProvider
{
    public static IDataCopier GetInstance()
    {
        return IoCContainer.ResolveMain<IDataCopier>();
    }
}
