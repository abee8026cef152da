// Stand-in for the host (Revit API): the type of a curtain system.
namespace Autodesk.Revit.DB
{
    public class CurtainSystemType : HostObjAttributes { }
}
