// Stand-in for the host (Revit API): an edge of a solid, with its curve.
namespace Autodesk.Revit.DB
{
    public class Edge : GeometryObject
    {
    }
}
