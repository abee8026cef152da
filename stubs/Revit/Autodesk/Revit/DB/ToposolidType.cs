// Stand-in for the host (Revit API): the type of a toposolid.

namespace Autodesk.Revit.DB
{
    public class ToposolidType : HostObjAttributes { }
}
