// Stand-in for the host (Revit API): a polyline as geometry.
namespace Autodesk.Revit.DB
{
    public class PolyLine : GeometryObject
    {
    }
}
