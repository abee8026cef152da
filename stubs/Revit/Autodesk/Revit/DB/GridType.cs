// Stand-in for the host (Revit API): a type of grid lines (its bubbles, its line), as a family type names its symbol.
namespace Autodesk.Revit.DB
{
    public class GridType : ElementType
    {
    }
}
