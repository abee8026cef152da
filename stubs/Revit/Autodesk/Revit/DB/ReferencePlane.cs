// Stand-in for the host (Revit API): a reference plane through two points in a view.
namespace Autodesk.Revit.DB
{
    public class ReferencePlane : Element
    {
    }
}
