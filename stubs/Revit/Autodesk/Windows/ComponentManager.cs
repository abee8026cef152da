// Stand-in for the host's ribbon library (AdWindows): the entry to the host's ribbon.
namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
    }
}
