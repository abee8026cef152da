// Stand-in for the host (Revit API): an angular dimension.
namespace Autodesk.Revit.DB
{
    public class AngularDimension : Dimension
    {
    }
}
