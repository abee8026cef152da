// Stand-in for the host (Revit API): the marker of elevation views in plan.
namespace Autodesk.Revit.DB
{
    public class ElevationMarker : Element
    {
    }
}
