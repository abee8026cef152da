// Stand-in for the host (Revit API): a face of a solid.
namespace Autodesk.Revit.DB
{
    public abstract class Face : GeometryObject
    {
    }
}
