// Stand-in for the host (Revit API): a triangle mesh.
namespace Autodesk.Revit.DB
{
    public class Mesh : GeometryObject
    {
    }
}
