// Stand-in for the host (Revit API): an area of an area plan, bounded like a room.
namespace Autodesk.Revit.DB
{
    public class Area : SpatialElement
    {
    }
}
