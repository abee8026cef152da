// Stand-in for the host's ribbon library (AdWindows): a ribbon tab.
namespace Autodesk.Windows
{
    public class RibbonTab
    {
        public RibbonControl RibbonControl { get; set; }
    }
}
