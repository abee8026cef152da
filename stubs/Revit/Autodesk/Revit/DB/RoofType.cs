// Stand-in for the host (Revit API): the type of a roof.
namespace Autodesk.Revit.DB
{
    public class RoofType : HostObjAttributes { }
}
