// Stand-in for the host (Autodesk.Windows): the size a ribbon item is drawn at.
namespace Autodesk.Windows
{
    public enum RibbonItemSize
    {
        Standard,
        Large
    }
}
