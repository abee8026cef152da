// Stand-in for the host (Revit API): a wall made on a face of a mass.
namespace Autodesk.Revit.DB
{
    public class FaceWall : HostObject
    {
    }
}
