// Stand-in for the host (Revit API): a solid held as its faces, edges and volume.
namespace Autodesk.Revit.DB
{
    public class Solid : GeometryObject
    {
    }
}
