// Stand-in for the host (Revit API): the base of the index primitive kinds.
namespace Autodesk.Revit.DB.DirectContext3D
{
    public abstract class IndexPrimitive
    {
    }
}
