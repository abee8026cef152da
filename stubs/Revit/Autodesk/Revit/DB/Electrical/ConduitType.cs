// Stand-in for the host (Revit API): the type of a conduit.
namespace Autodesk.Revit.DB.Electrical
{
    public class ConduitType : MEPCurveType { }
}
