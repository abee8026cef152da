/*
 * Static accessor that returns the IInterfaceManager produced by ServiceContainer.mkm and caches
 * nothing here.
 */
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;

namespace UltimateTopographyEditTool.Services.InterfaceManagerWrapNS
{
    public static class InterfaceManagerWrap
    {
        public static IInterfaceManager GetInterfaceManager()
        {
            return ServiceContainer.mkm();
        }
    }
}
