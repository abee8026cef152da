// Stand-in for the host (Revit API): an MEP space.
namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
    {
    }
}
