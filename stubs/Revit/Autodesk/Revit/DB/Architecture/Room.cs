// Stand-in for the host (Revit API): a room.
namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
    }
}
