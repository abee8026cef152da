// Stand-in for the host (Revit API): a mesh of triangles.
namespace Autodesk.Revit.DB
{
    public class Mesh : GeometryObject
    {
    }
}
