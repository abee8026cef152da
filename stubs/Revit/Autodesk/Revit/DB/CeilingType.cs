// Stand-in for the host (Revit API): the type of a ceiling.
namespace Autodesk.Revit.DB
{
    public class CeilingType : HostObjAttributes { }
}
