// Stand-in for the host (Revit API): the common base of floors and ceilings.
namespace Autodesk.Revit.DB
{
    public class CeilingAndFloor : HostObject
    {
    }
}
