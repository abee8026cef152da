// Stand-in for the host (Revit API): the type of a grid.
namespace Autodesk.Revit.DB
{
    public class GridType : ElementType
    {
    }
}
